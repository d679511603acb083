/*
 * Opens job files into the drawing area and merges other files into the current job, for MCD, AS5,
 * DXF, symbol/linestyle/TTL and LandXML sources. The merge entry points read a separate MCD object
 * and wrap the work in an undo/redo command that locks the drawing. The shared OpenMergeFile
 * collects that object's points and layers, shifts point numbers above the job's highest number,
 * and folds each layer into an existing one with the same name or adds it as a new layer. The open
 * methods replace the shared mcd field through MCDMng.CreateMCD, read the header, then points,
 * symbols and layers in stream order, and rebuild the display entities. MergeResults reports
 * counts and point ranges through ModalToolData, the job log and a modal tool.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using ControlBase;
using File_MCD;
using File_MCD.ASCII;
using System.Linq;
using ControlBase.CaldeLin;
using CommonSettings;
using CommonSettings.Files;
using ResourcesBase;

namespace DrawTools

{
	public partial class DrawAreaControl: IDisposable 
	{
          #region File open/merge

          /// <summary>
          /// open menu: merge landxml file worker - called from customtopscreen in md classes
          /// </summary>
          /// <param name="e"></param>
          /// <param name="xmlManager"></param>
          /// <param name="lx"></param>
          /// <param name="mergemcd"></param>
          public void OpenMergeFile_LandXMLWorker(SerializationEventArgs e, File_MCD.LX.LandXMLManager xmlManager,
                                                  File_MCD.LX.LandXML lx, File_MCD.MCD mergemcd)
          {
               // wait cursor
               this.SetCursor();
               Base.Platform.Execute(Base.Task.ValidateFile);

               //set the docs merge file name
               DocMng.MergeFileName = e.FileName;
               //since this is a merge, we need to set the point number to use for renumbering next 
               uint oldPointNumber = mcd.GetNextAvailablePointNo();
               // The active layer id and the point number read just above are saved before
               // anything changes, because the merge moves both. Both are put back after the undo
               // command is committed.
               long currentid = ActiveLayerID();
               // A single undo/redo command named MergeXML covers the whole import, so one undo
               // removes every merged entity. It is committed only after FileMng has finished the
               // merge.
               UndoRedoManager.StartAndLock(this.DrawingLock(), "MergeXML");
               //prepare landxml parms
               var asciiManager = new AsciiManager(this.App.PgmSet, "landxml");
               // PostBackMng parameters are applied only outside DGS mode. In DGS the ascii
               // manager goes to the LandXML manager without them. PostBackMng is cleared after
               // the merge either way.
               if (!IsDgs)
               {
                    asciiManager.SetProcessingParameters(this.PostBackMng.GetAll());
               }
               xmlManager.SetProcessingParameters(asciiManager, IsDgs);
               // New points go onto the active layer and are tagged as coming from a file. Codes
               // are not loaded and duplicate points are allowed, so the duplicate handler does
               // not reject repeated numbers.
               xmlManager.pointDuplicateData.CurrentLayerid = currentid;
               xmlManager.pointDuplicateData.SourceOfData = NewPointDataSource.File;
               xmlManager.pointDuplicateData.LoadCodes = false;
               xmlManager.pointDuplicateData.AllowDuplicates = true;
               // The station code is looked up under the name Code.STN, and the program's
               // DefaultStationCode setting is passed as the second argument.
               xmlManager.pointDuplicateData.StationCode = this.NameMng.GetNameString("Code.STN", this.App.PgmSet.DefaultStationCode);
               // ConfigureLandXML receives the job's next free point number and chooses
               // PointStart. PointStart is then written into PgmSet as the first point number for
               // the import, and oldPointNumber replaces it once the merge is done.
               xmlManager.pointDuplicateData.ConfigureLandXML(asciiManager, mcd.GetNextAvailablePointNo(), IsDgs);
               //set starting point # to one greater than # in mcd
               this.App.PgmSet.SetFirstPointNumber(xmlManager.pointDuplicateData.PointStart);
               //merge the landxml file
               PrintFieldFile fieldFile = null;
               // fieldFile is passed by ref so the merge can hand back a print file. It stays null
               // unless FileMng assigns one, and it is opened further down only in that case.
               this.FileMng.OpenMergeFile_LandXML(this, xmlManager, lx, ref fieldFile);
               this.PostBackMng.Clear();//clear the tolerance-setting for segmentation

               // The undo command is committed before the first point number is reset, the layer
               // is restored and the view is rebuilt. Those later steps are therefore not part of
               // the undoable merge.
               UndoRedoManager.CommitAndUnlock(this.DrawingUnLock());
               //Reset next point number
               this.App.PgmSet.SetFirstPointNumber(oldPointNumber);//set point # back to the oldvalue
               this.SetCursor();
               // mergemcd belongs to the caller. Only its temporary lists are cleared here, and
               // the object itself is left to the caller.
               mergemcd.ClearTemporaryLists();
               xmlManager.Dispose();
               // update layers
               LayerMng.SetCurrentLayer(currentid);
               CommandRebuildNow();
               CommandZoomExtents(false);
               if (xmlManager.pointDuplicateData.ResultsView || xmlManager.pointDuplicateData.ResultsLog)
               {
                    //merge results
                    var newPoints = mergemcd.filesizepoints + xmlManager.pointDuplicateData.NewPointCount;
                    // The reported count is the merge file's point count plus the handler's new
                    // point count, for example 120 + 35 gives "155". The range arguments are null,
                    // so MergeResults leaves slots 2 and 3 of ModalToolData empty.
                    this.MergeResults(e.FileName, newPoints.ToString(), null, null, xmlManager.pointDuplicateData.ResultsView, xmlManager.pointDuplicateData.ResultsLog);
               }
               // The coordinate report and the field report run only outside DGS mode, and each
               // one only when its result option is set.
               if (!IsDgs)
               {
                    if (xmlManager.pointDuplicateData.ResultsReport)
                    {
                         // Printing is posted as a command rather than run inline, so it runs
                         // after this method has returned.
                         this.PostCommand("File.PrintCoords", true);
                    }
                    if (xmlManager.pointDuplicateData.ResultsFieldReport && fieldFile != null)
                    {
                         fieldFile.OpenPrintFile();
                    }
               }
               LayerMng.SetDirty(true);
               this.ToolCancel();
               this.ToolResetAllStdTools("Messages");
               this.ViewRefresh();
               // The merge file name set at the start is cleared again, so it holds a value only
               // while this merge runs.
               DocMng.MergeFileName = "";
          }

          /// <summary>
          /// open menu: merge AS5 file - called from customtopscreen in md classes
          /// </summary>
          /// <param name="e"></param>
          public void OpenMergeFile_AS5(SerializationEventArgs e)
          {
               // The MCD object is built from the same event args and program settings. The using
               // block disposes it whether or not the header read fails.
               using (File_MCD.MCD mcdASM = new File_MCD.MCD(e, this.App.PgmSet, true))
               {
                    // Ids in the merge file are renumbered to start past the job's current ones,
                    // so they cannot collide. For example, a last entity id of 240 and a last
                    // layer id of 12 give starting values of 241 and 13.
                    mcdASM.ResetIDs(MCDMng.GetLastEntityID() + 1, MCDMng.GetLastLayerID() + 1);
                    // Only the header is read here. FileError checks the code stored in
                    // e.ErrorCode and decides whether the merge goes ahead.
                    e.ErrorCode = mcdASM.GetAS5Head();
                    if (mcdASM.FileError(e))
                    {
                         // On a header failure the file name and stream position are logged with
                         // the reader's last message. The drawing is redrawn and the user is told,
                         // and no undo command is started.
                         this.JobLogMng.WriteLine(true, e.FileName + " Unknown Error at Header Pos: " + e.pos.ToString());
                         this.JobLogMng.WriteLine(mcdASM.LastErrorMessage);
                         ReDrawAll();
                         this.App.Show(" Merge Input Job failed to open");
                    }
                    else
                    {
                         // The command is committed explicitly inside the using block. The using
                         // block then disposes the object returned by StartAndLock.
                         using (UndoRedoManager.StartAndLock(this.DrawingLock(), "Merge"))
                         {
                              // Point lists are created before the entities are loaded with the
                              // default code "POINT". OpenMergeFile's AS5 branch then finds the
                              // points already in MCpointlist instead of reading them from the
                              // stream.
                              mcdASM.NewPointLists();
                              e.ErrorCode = mcdASM.LoadUniqueLayersAndEntities("POINT");
                              // The load result stored in e.ErrorCode is not checked here.
                              // OpenMergeFile resets it to 0 when it merges.
                              this.OpenMergeFile(e, mcdASM, "AS5");
                              // The merge object is finalised and cleared before the command is
                              // committed, while the drawing is still locked.
                              mcdASM.FinalAndClear();
                              UndoRedoManager.CommitAndUnlock(this.DrawingUnLock());
                         }
                    }
               }
          }

          /// <summary>
          /// open menu: merge mcd file - called from customtopscreen in md classes
          /// </summary>
          /// <param name="e"></param>
          public void OpenMergeFile_MCD(SerializationEventArgs e)
          {
               // Same flow as the AS5 merge. On a header error, however, it only logs: there is no
               // redraw and no message box.
               using (File_MCD.MCD mcdMRG = new File_MCD.MCD(e, this.App.PgmSet, true))
               {
                    mcdMRG.ResetIDs(MCDMng.GetLastEntityID() + 1, MCDMng.GetLastLayerID() + 1);
                    e.ErrorCode = mcdMRG.ReadMcdHead();
                    if (mcdMRG.FileError(e))
                    {
                         this.JobLogMng.WriteLine(true, e.FileName + " Unknown Error at Header Pos: " + e.pos.ToString());
                         this.JobLogMng.WriteLine(mcdMRG.LastErrorMessage);
                    }
                    else
                    {
                         using (UndoRedoManager.StartAndLock(this.DrawingLock(), "Merge"))
                         {
                              // No point lists are prepared here, because the MCD branch of
                              // OpenMergeFile reads the points from the stream itself, after the
                              // header read above.
                              this.OpenMergeFile(e, mcdMRG, "MCD");
                              mcdMRG.FinalAndClear();
                              UndoRedoManager.CommitAndUnlock(this.DrawingUnLock());
                         }
                    }
               }
          }

          /// <summary>
          /// Creates the job MCD and links it to LayerMng only when MCDMng has none, so a merge
          /// into an empty drawing still has a job to receive points. If a job already exists, the
          /// mcd field is left unchanged.
          /// </summary>
          public void CreateMcd(SerializationEventArgs e)
          {
               if (MCDMng.GetMcd() == null)
               {
                    mcd = MCDMng.CreateMCD(e);
                    LayerMng.SetMCDMng(MCDMng);
               }
          }

          /// <summary>
          /// Shared merge step. fileext selects how the source is read: "SYM" loads symbols through
          /// LayerMng, while "DXF", "AS5" and "SVG" take the points already loaded in mergemcd.
          /// "MCD" reads points, symbols and layers from the stream. Other values skip reading and
          /// go straight to the common merge into the job.
          /// </summary>
          public void OpenMergeFile(SerializationEventArgs e, File_MCD.MCD mergemcd, string fileext)
          {
               // y0 receives the job's highest point number and becomes the offset added to every
               // merged point number.
               uint y0 = 0;
               // This flag becomes false only in the MCD branch, when the stream length check
               // fails. Every other path reaches the common merge.
               var mergesuccessful = true;
               if (!this.IsDgs)
               {
                    this.JobLogMng.StartLine(e.FileName + " Merging...");
               }

               this.CreateMcd(e);

               // Keyed by point number and by layer id. Dictionary.Add throws on a repeated key,
               // which the MCD branch relies on to catch duplicate points.
               var mergepointlist = new Dictionary<uint, MCfilept>();
               var mergelayerlist = new Dictionary<long, MClayer>();

               // Symbol, linestyle and TTL files are loaded directly by LayerMng into a default
               // layer, and mergemcd is not read. mergepointlist stays empty, so the point loops
               // below add nothing.
               if (fileext == "SYM")
               {
                    var filetype = MCDtools.GetFileType(e.FileName);
                    // The 16-entry array is filled by the loader and then passed to the job log
                    // for the open/merge messages.
                    var sym = new string[16];
                    this.LayerMng.CreateDefaultLayer();
                    var symtype = default(SymbolBase);
                    if (this.LayerMng.OpenSymbolLinestyleTTLFile(e.FileName, filetype, sym, ref symtype))
                    {
                         this.LayerMng.UnSelectAll();
                         this.LayerMng.SetDirty(true);
                         this.JobLogMng.LogOpenMergeMessages(e.FileName, filetype, sym);
                    }
               }
               else if (fileext == "DXF" || fileext == "AS5" || fileext == "SVG")
               {
                    // filesizepoints is set to the number of loaded points, so the merge report
                    // counts what is in memory and not a header value.
                    mergemcd.filesizepoints = (uint)mergemcd.MCpointlist.Count;
                    foreach (uint ptid in mergemcd.MCpointlist.Keys)
                    {
                         // Any point id for which GetFilePoint returns null is left out of the
                         // merge.
                         var fpt = mergemcd.GetFilePoint(ptid);
                         if (fpt != null)
                         {
                              mergepointlist.Add(ptid, fpt);
                         }
                    }
               }
               else if (fileext == "MCD")
               {
                    // filesizepoints comes from the header read earlier, and points are read one
                    // at a time in stream order.
                    for (var i = 0L; i < (long)mergemcd.filesizepoints; i++)
                    {
                         e.ErrorCode = mergemcd.ReadSinglePoint();
                         try
                         {
                              // A repeated point number makes Add throw. The catch logs it and
                              // keeps the first point with that number.
                              mergepointlist.Add(mergemcd.ptno, mergemcd.currentPoint);
                         }
                         catch (Exception ex)
                         {
                              this.JobLogMng.WriteLine(string.Format("<GETPOINT> {0} Duplicate Point caught and ignored. POS= {1}", ex.GetType().Name, mergemcd.sea.pos));
                         }
                         // The point from the failing read has already gone through the Add
                         // attempt above. The loop stops only after that.
                         if (e.ErrorCode > 0)
                         {
                              break;
                         }
                    }
                    // Symbols come after the points in the stream, so they can only be read once
                    // the point loop has finished.
                    e.ErrorCode = mergemcd.ReadAllSymbols();
                    if (mergemcd.FileError(e))
                    {
                         this.JobLogMng.WriteLine(true, e.FileName + " Unknown Error at Pos: " + e.pos.ToString());
                         this.JobLogMng.WriteLine(mergemcd.LastErrorMessage);
                    }
                    else
                    {
                         // Point symbols and linestyles from the merge file are merged into the
                         // job only when the symbol read succeeded.
                         this.mcd.MergeNewSymbols(MC_Constants.SymbolType.MC_TYPE_PT, mergemcd.MCsymbollist);
                         this.mcd.MergeNewSymbols(MC_Constants.SymbolType.MC_TYPE_LS, mergemcd.MClinestylelist);
                    }
                    if (!mergemcd.FileError(e))
                    {
                         // Layers come next in the stream and are read only if the symbol read
                         // left no error.
                         mergemcd.ReadLayerAndLayerData(e);
                    }
                    var len = 0L;
                    if (mergemcd.ValidReader())
                    {
                         // len is the reader's position minus the underlying stream position,
                         // computed only for a valid reader. A nonzero value means the data read
                         // does not match the stream.
                         len = mergemcd.sea.pos - mergemcd.mem.Position;
                    }
                    // Final runs before the length check, so the reader is finalised even when the
                    // merge is then abandoned.
                    mergemcd.Final();
                    if (len != 0L)
                    {
                         JobLogMng.WriteLine(true, e.FileName + " File Length Incorrect: " + len.ToString());
                         // A length mismatch cancels the whole merge into the job: nothing read
                         // from this file is added.
                         mergesuccessful = false;
                    }
               }
               if (mergesuccessful)
               {
                    //check the ids before merging
                    e.ErrorCode = 0;
                    // The job's id counters are raised past the merge file's, so later ids do not
                    // repeat any merged ones.
                    if (mergemcd.LastId > mcd.LastId)
                    {
                         mcd.LastId = mergemcd.LastId + 1;
                    }
                    if (mergemcd.LastLayerId > mcd.LastLayerId)
                    {
                         mcd.LastLayerId = mergemcd.LastLayerId + 1;
                    }
                    // Range layers and job header layers are not carried into the job. Every other
                    // layer is, including internal ones.
                    foreach (var id in mergemcd.MClayerlist.Keys)
                    {
                         var ly = mergemcd.GetMCLayer(id);
                         if (!MC_Constants.IsRangeLayer(ly.name) && !MC_Constants.IsJobHeaderLayer(ly.name))
                         {
                              //normal layer or internal layer(SV labels) - we cannot import "range" and "job" layers, so skip
                              mergelayerlist.Add(id, ly);
                         }
                    }
                    //  Offset the masterpoint and layer lists with base point numbers
                    //        because we need to save the points into the correct layers
                    var jr = 0;
                    // Each merged point's circle value is replaced with the job's symbol index for
                    // its code. The index then refers to the job's symbol table, which now
                    // includes any merged symbols.
                    foreach (var key in mergepointlist.Values)
                    {
                         jr = mcd.GetSymbolIndex(key.code);
                         if (key.circle != jr)
                         {
                              key.circle = jr;
                         }
                    }
                    //get highest point number in mcd
                    mcd.GetHighestPointNo(ref y0);

                    // Low and high are tracked on the file's own numbers before the offset is
                    // added. For example, a job whose highest point is 500, merging points 1 to
                    // 40, stores 501 to 540 and reports the range 501 to 540.
                    foreach (var kpoint in mergepointlist.Values)
                    {
                         if (mergemcd.highpoint < kpoint.ptno)
                         {
                              mergemcd.highpoint = kpoint.ptno;
                         }
                         if (mergemcd.lowpoint > kpoint.ptno)
                         {
                              mergemcd.lowpoint = kpoint.ptno;
                         }
                         kpoint.ptno += y0;
                         this.mcd.MCpointlist.Add(kpoint.ptno, kpoint);
                    }
                    //get alllinestyles in mcd
                    var mcdlinestyles = mcd.GetAllSymbols(MC_Constants.SymbolType.MC_TYPE_LS);
                    // Holds the job layer id found for an internal layer's parent, or a negative
                    // value when no such layer exists.
                    var lsid_mcd = 0L;
                    foreach (var tly in mergelayerlist.Values)
                    {
                         // The layer is shifted by the same y0 as the points, so its point
                         // references still match the renumbered points.
                         tly.UpdatePriorToDataMerge(y0);//adjusts points in polylines and other entities that reference points in distances and text strings
                         // An internal layer whose name is already used in the job is renamed.
                         // SetValidName is applied, within the layer name length limit, until no
                         // layer with that name is found.
                         if (MC_Constants.IsInternalLayer(tly.name))
                         {
                              //Internal layers are generated, so create a new one
                              var lyname = tly.name;
                              while (GetMCLayerByName(lyname) != null)
                              {
                                   CStools.SetValidName(ref lyname, MC_Constants.LayerNameLength, true);
                              }
                              tly.name = lyname;
                              tly.parentname = lyname;
                         }
                         // Layers are matched by name, not id. A negative id means the job has no
                         // layer with that name.
                         var id_mcd = this.LayerMng.GetLayerID(tly.name);
                         //To merge MCD files, layer name CODE001 will not correspond with layerid 5
                         //so we must test layer a layer by name and get the correct layerid 
                         if (MC_Constants.IsInternalLayer(tly.name) || id_mcd < 0)
                         {
                              // A new layer has its line type reset against the job's linestyles
                              // before it is added under the name-based rule.
                              mergemcd.ResetLayerLineType(mcdlinestyles, tly);
                              mcd.AddUniqueLayerByName(0L, tly);
                              // An internal layer is linked to the job layer named as its polyline
                              // parent, but only when that layer exists. Otherwise ParentID and
                              // parentname keep their current values.
                              if (MC_Constants.IsInternalLayer(tly.name))
                              {
                                   //find the mcd parentlayer for the PGL
                                   var ParentName = tly.GetPolylineParentLayerName();
                                   lsid_mcd = this.LayerMng.GetLayerID(ParentName);
                                   if (lsid_mcd > -1)
                                   {
                                        tly.ParentID = lsid_mcd;
                                        tly.parentname = ParentName;
                                   }
                              }
                         }
                         else
                         {
                              // An existing layer with the same name receives the merged entities
                              // instead of a duplicate layer being made.
                              mcd.AddToExistingLayer(id_mcd, tly);
                         }
                    }
                    // A full rebuild runs only outside DGS mode.
                    if (!this.DcmMng.IsDGS)
                    {
                         this.CommandRebuild("none", false, false, true, true);
                    }
                    if (fileext != "SVG")
                    {
                         // svg labels might not be inside layer range
                         this.CommandZoomExtents();
                    }
                    // The merge report is skipped when the event is a plain open. The range
                    // strings add y0 back to the file's low and high numbers.
                    if (e.CurrentSaveType != SaveType.Open)
                    {
                         this.MergeResults(e.FileName, mergemcd.filesizepoints.ToString(), (y0 + mergemcd.lowpoint).ToString(), (y0 + mergemcd.highpoint).ToString());
                    }
                    // Id counters are reset after the layers are added, and the layers are marked
                    // dirty, so the merge counts as an unsaved change.
                    mcd.ResetIDs();
                    this.LayerMng.SetDirty(true);
                    if (!this.DcmMng.IsDGS)
                    {
                         this.ClearAllTools("NewFile");
                         // Outside DGS mode the tools are cleared with the reason "NewFile", and
                         // the view is refreshed unless view refresh is suspended.
                         if (!this.DcmMng.PaintMng.SuspendViewRefresh)
                         {
                              this.ViewRefresh();
                         }
                    }
               }

          }

          /// <summary>
          /// Cancels the active tool and resets the standard and extra tools with the given reason.
          /// It then shows a balloon with the hours and minutes since runTime, for example 1 and 35
          /// for a span of 1:35.
          /// </summary>
          public void ClearAllTools(string why)
          {
               this.ToolCancel(false);
               this.ToolResetAllStdTools(why);
               this.ToolResetAllExtraTools(why);
               var sp = DateTime.Now - runTime;
               ShowBalloon("DGS.Time.Running", sp.Hours, sp.Minutes);
          }

          #endregion


          #region Main File Open Methods
          /// <summary>
          /// file open  - called from customtopscreen in md classes
          /// </summary>
          /// <param name="e"></param>
          /// <returns></returns>
          public int OpenFile_AS5(SerializationEventArgs e)
          {
               // success is returned as 0 unless the header fails, in which case the method
               // returns -1 early.
               var success = 0;
               this.SetCursor();
               // Reading starts from the beginning of the stream, wherever earlier readers left
               // it.
               e.SerializationStream.Seek(0L, SeekOrigin.Begin);
               // A new job replaces the shared mcd field, and every layer is cleared, so an AS5
               // open always discards the current drawing.
               mcd = MCDMng.CreateMCD(e);
               LayerMng.ClearAll();
               if (!this.IsDgs)
               {
                    this.JobLogMng.StartLine(e.FileName + " Opening...");
               }
               this.SetCursor();
               e.ErrorCode = mcd.GetAS5Head();
               if (mcd.FileError(e))
               {
                    this.JobLogMng.WriteLine(true, (e.FileName + " Unknown Error at Header Pos: ") + e.pos.ToString());
                    this.JobLogMng.WriteLine(mcd.LastErrorMessage);
                    this.ReDrawAll();
                    this.App.Show(" Job failed to open");
                    return -1;
               }
               // NewToV50 stays true while layers and entities load and is set back to false at
               // the end of a successful open.
               if (mcd.fileID == 0)
               {
                    //if this is a v47 file, then we must reset the point number
                    mcd.SetNextPointNo(this.App.PgmSet.NextPointNumber);
                    mcd.NewToV50 = true;
               }
               MCDMng.SetFileID(false);
               mcd.GetEntityLayers();
               var j = 0;
               // Layers are read by increasing index until GetImportFileLayer returns a nonzero
               // code, and each one is added by name. CheckCurrentLayer runs after every add.
               e.ErrorCode = mcd.GetImportFileLayer(j++);
               while (success == 0 && e.ErrorCode == 0)
               {
                    mcd.AddUniqueLayerByName(mcd.layer);
                    mcd.CheckCurrentLayer();
                    e.ErrorCode = mcd.GetImportFileLayer(j++);
               }
               // Point lists are created before the entities are imported, and "POINT" is the code
               // given to each layer's import.
               mcd.NewPointLists();
               foreach (var okey in mcd.MClayerlist.Values)
               {
                    mcd.GetImportEntities(okey, "POINT");
               }
               // Temporary lists are cleared before point symbols are reset, so the symbols are
               // resolved against the final point lists.
               mcd.ClearTemporaryLists();
               mcd.ResetAllPointSymbols();
               if (success == 0 && !e.Error)
               {
                    // ReBuildDisplayEntities returns the new high point, and its result replaces
                    // highpoint.
                    this.mcd.highpoint = this.ReBuildDisplayEntities(this.mcd.highpoint, e.FileName, true, true, true);
                    MCDMng.JobExtents.Transfer_M_S();
                    MCDMng.SetNextPointNo();
                    CurrentLayerString = mcd.currentlayer;
                    TheLayers.SetCurrentLayer(CurrentLayerString);
               }
               if (success == 0)
               {
                    // The job starts clean unless it is being recovered, in which case it is
                    // marked dirty so it will be saved.
                    e.Dirty = e.RecoverFile;
                    this.TheLayers.SetDirty(e.Dirty);
                    mcd.NewToV50 = false;
                    this.JobLogMng.FinishFileOpenMerge(e.FileName, mcd.highpoint, this.MCDMng.GetNextPointNumber());
               }
               return success;
          }

          /// <summary>
          /// open menu: merge symbol, linestyle, ttl file -  called from customtopscreen in md classes
          /// </summary>
          /// <param name="e"></param>
          /// <returns></returns>
          public int OpenMergeFile_Symbol(SerializationEventArgs e)
          {
               // The source file is loaded through OpenMergeFile's "SYM" branch. When an undo
               // command is already active, the load runs inside it and FinalAndClear is not
               // called; otherwise this method opens and commits its own command.
               var success = 0;
               using (File_MCD.MCD mcdSymbol = new File_MCD.MCD(e, this.App.PgmSet, true))
               {
                    if (UndoRedoManager.IsCommandActive)
                    {
                         this.OpenMergeFile(e, mcdSymbol, "SYM");
                    }
                    else
                    {
                         using (UndoRedoManager.StartAndLock(this.DrawingLock(), "Merge"))
                         {
                              this.OpenMergeFile(e, mcdSymbol, "SYM");
                              mcdSymbol.FinalAndClear();
                              UndoRedoManager.CommitAndUnlock(this.DrawingUnLock());
                         }
                    }
               }
               if (this.DcmMng.IsDGS)
               {
                    // For a DGS lathe drawing the merged entities are moved by the negated header
                    // extents, for example -12.5 and -40 when mine is 12.5 and maxn is 40.
                    // Entities that reference the moved keys are then updated.
                    if (this.DcmMng.DGS.IsDGSLathe)
                    {
                         //Offset the symbols back to the first MCD drawing location
                         var modifiedKeys = new SortedList(16);//keys of entities moved so as to avoid second move below
                         // Extents are refreshed before maxn and mine are read from the job
                         // header, so the offset reflects the current entities.
                         LayerMng.UpdateExtents(false, false);
                         var maxn = MCDMng.GetMcd().MChead.maxn;
                         var mine = MCDMng.GetMcd().MChead.mine;
                         if (maxn > 0.001 || mine < 0.001)
                         {
                              LayerMng.MoveAllEntities(modifiedKeys, false, mine * -1, maxn * -1, 0.0, false, false);
                              UpdateRelatedEntities(modifiedKeys);
                         }
                         //Now delete the name tags
                         MCDMng.DeleteAllEntitiesByType(LayerMng, typeof(DrawText));
                         // After the name tag texts are deleted, the job's Dump is called.
                         MCDMng.GetMcd().Dump();
                    }
               }
               else
               {
                    // Outside DGS mode the rebuild is posted instead of run inline.
                    PostCommandRebuild();
               }
               return success;
          }

          /// <summary>
          /// file open: symbol/linestyle/ttl file -  called from customtopscreen in md classes
          /// </summary>
          /// <param name="e"></param>
          /// <returns></returns>
          public int OpenFile_SymbolLinestyleTTL(SerializationEventArgs e)
          {
               var success = 0;
               this.SetCursor();
               // Opening a symbol, linestyle or TTL file replaces the job, clears every layer and
               // creates a default layer for the loaded content.
               mcd = MCDMng.CreateMCD(e);
               LayerMng.ClearAll();
               LayerMng.CreateDefaultLayer();
               if (!this.IsDgs)
               {
                    this.JobLogMng.StartLine(e.FileName + " Opening...");
               }
               var filetype = MCDtools.GetFileType(e.FileName);
               var sym = new string[16];
               var ok = false;
               var y0 = default(SymbolBase);
               // If loading fails, nothing is logged and success stays 0. The rebuild below is
               // still posted.
               if (this.LayerMng.OpenSymbolLinestyleTTLFile(e.FileName, filetype, sym, ref y0))
               {
                    ok = true;
               }
               if (ok)
               {
                    success = 0;
                    this.LayerMng.UnSelectAll();
                    // The loaded file is not marked dirty, unlike the merge path, which sets the
                    // dirty flag.
                    this.LayerMng.SetDirty(false);
                    this.JobLogMng.LogOpenMergeMessages(e.FileName, filetype, sym);
                    this.JobLogMng.FinishFileOpenMerge(e.FileName, this.mcd.highpoint, this.MCDMng.GetNextPointNumber());
                    CommandZoomExtents();
                    // Only a plain open changes the view settings: text is shown, point numbers
                    // and codes are hidden, and a TTL file makes BORDER the current layer.
                    if (e.CurrentSaveType == SaveType.Open)
                    {
                         this.App.PgmSet.GetViewSettings.DrawText = true;
                         this.App.PgmSet.GetViewSettings.PointNo = false;
                         this.App.PgmSet.GetViewSettings.PointCode = false;
                         if (e.IsFileOfType(FileExtensionType.TTL))
                         {
                              CurrentLayerString = LayerMng.SetCurrentLayer("BORDER");
                         }
                    }
               }
               PostCommandRebuild(); //Has to be a post because LS and Syms have to be loaded
               return success;
          }

          /// <summary>
          /// main dxf open file -  called from customtopscreen in md classes
          /// </summary>
          /// <param name="e"></param>
          /// <param name="mergeWithExisting"></param>
          /// <param name="defaultCode"></param>
          /// <param name="fastOpen"></param>
          /// <returns></returns>
          public int OpenFile_DXF(SerializationEventArgs e, bool mergeWithExisting, string defaultCode, bool fastOpen)
          {
               var success = 0;
               this.SetCursor();
               e.SerializationStream.Seek(0L, SeekOrigin.Begin);
               // mergeWithExisting is passed to CreateMCD. Below, it decides whether the layers
               // are cleared first.
               mcd = MCDMng.CreateMCD(e, mergeWithExisting);
               LayerMng.SetMCDMng(MCDMng);
               // Outside DGS mode the layers are cleared unless merging. In DGS mode a merge
               // creates a default layer instead.
               if (!this.IsDgs)
               {
                    this.JobLogMng.StartLine(e.FileName + " Opening...");
                    if (!mergeWithExisting)
                    {
                         LayerMng.ClearAll();
                    }
               }
               else
               {
                    if (!mergeWithExisting)
                    {
                         LayerMng.ClearAll();
                    }
                    else
                    {
                         LayerMng.CreateDefaultLayer();
                    }
               }
               e.ErrorCode = mcd.GetDXFHead();
               if (mcd.FileError(e))
               {
                    this.JobLogMng.WriteLine(true, (e.FileName + " Unknown Error at Header Pos: ") + e.pos.ToString());
                    this.JobLogMng.WriteLine(mcd.LastErrorMessage);
                    this.ReDrawAll();
                    this.App.Show(" Job failed to open");
                    return -1;
               }
               if (mcd.fileID == 0)
               {
                    // if this is a v47 file, then we must reset the point number
                    this.MCDMng.SetNextPointNo(this.App.PgmSet.NextPointNumber);
                    this.mcd.NewToV50 = true;
               }
               MCDMng.SetFileID(false);
               // The first converter maps each layer's colour index to a colour name before
               // AddDXFLayer adds the layer.
               var converter = new DXFConverter(this, DXFConverter.ConverterType.ColourIndexReverse);
               this.mcd.GetEntityLayers();
               var i = 0;
               e.ErrorCode = this.mcd.GetImportFileLayer(i++);
               while (success == 0 && e.ErrorCode == 0)
               {
                    this.mcd.AddDXFLayer(converter.GetColourName(this.mcd.layer.colour));
                    e.ErrorCode = this.mcd.GetImportFileLayer(i++);
               }
               converter.Dispose();
               // The colour converter is disposed and replaced by a text style converter. The
               // converter in use is disposed once the temporary lists have been cleared.
               converter = new DXFConverter(this, DXFConverter.ConverterType.TextStyleReverse);
               foreach (var jkey in mcd.MClayerlist.Values)
               {
                    this.mcd.GetImportEntities(jkey, defaultCode);
                    foreach (var mcText in jkey.texts)
                    {
                         if (!string.IsNullOrEmpty(mcText.font))
                         {
                              // Font names are upper-cased before lookup, and only non-empty fonts
                              // are replaced with the converter's name.
                              mcText.font = converter.GetName(mcText.font.ToUpper());
                         }
                    }
               }
               // When the DXFCodeIsLayer setting is on, every point's code is set to its layer's
               // name.
               if (this.App.PgmSet.GetGeneralSettings.DXFCodeIsLayer)
               {
                    this.mcd.SetPointCodesToLayerName();
               }
               this.mcd.ResetAllPointSymbols();
               if (success == 0 && !e.Error)
               {
                    this.mcd.highpoint = this.ReBuildDisplayEntities(this.mcd.highpoint, e.FileName, true, true, true);
                    MCDMng.JobExtents.Transfer_M_S();
                    MCDMng.SetNextPointNo();
                    this.CurrentLayerString = (this.mcd.currentlayer);
                    TheLayers.SetCurrentLayer(CurrentLayerString);
                    CommandZoomExtents();
                    // Surfaces are rebuilt only when the job's surface list is in use.
                    if (mcd.IsSurfaceListInUse)
                    {
                         CommandRebuildSurfaces(mcd);
                         CommandRebuildSurfaceDisplayEntities();
                    }
               }
               this.mcd.ClearTemporaryLists();
               converter.Dispose();
               if (success == 0)
               {
                    e.Dirty = e.RecoverFile;
                    // The layers are always marked dirty after a DXF open, while e.Dirty follows
                    // RecoverFile.
                    this.LayerMng.SetDirty(true);
                    this.mcd.NewToV50 = false;
                    this.JobLogMng.FinishFileOpenMerge(e.FileName, this.mcd.highpoint, this.MCDMng.GetNextPointNumber());
               }
               // A normal open posts a delayed rebuild. A fast open runs the background rebuild
               // with "DGS" instead.
               if (!fastOpen)
               {
                    this.PostCommandRebuildDelay();
               }
               else
               {
                    this.CommandRebuildBackWorker("DGS", false, false, true);
               }
               return success;
          }

          /// <summary>
          /// For each surface layer name, the points on that layer are gathered into a point
          /// selection with the same name, and the job surface of that name is updated from it.
          /// change records whether any surface was updated and is passed by ref to the terrain
          /// update.
          /// </summary>
          public void CommandRebuildSurfaces(File_MCD.MCD mcdin)
          {
               if (!mcdin.IsSurfaceListInUse)
               {
                    return;//nothing to do here
               }
               var poptions = new PointDuplicates();
               var psel = new PointEditorTool(this);
               //surfaces may already exist - update them
               MCDMng.GetJobSurfacesReadOnly();
               var change = false;
               foreach (var name in mcdin.GetSurfaceLayerNames())
               {
                    poptions.ResultsPointSelectionName = name;
                    poptions.ResultsPointSelection = true;
                    var id = LayerMng.GetLayerID(name);
                    // LayersUsed is cleared on every pass, so each selection holds only the points
                    // of one layer.
                    psel.LayersUsed.Clear();
                    psel.LayersUsed.Add(id, true);
                    psel.CreatePointSelection(this, poptions);
                    //create the surface
                    if (MCDMng.UpdateJobSurface(name, name, true, false))
                    {
                         change = true;
                    }
               }
               CommandTerrainUpdate(null, null, false, false, false, 0, ref change, false);
          }

          /// <summary>
          /// main mcd open file -  called from customtopscreen in md classes
          /// </summary>
          /// <param name="e"></param>
          /// <param name="fastOpen"></param>
          /// <param name="mergeWithExisting"></param>
          /// <returns></returns>
          public int OpenFile_MCD(SerializationEventArgs e, bool fastOpen, bool mergeWithExisting)
          {
               // Returns 0 on success, -1 when the header, point or symbol read fails, and 1 when
               // the job comes back flagged for recovery.
               var success = 0;

               this.SetCursor();
               e.SerializationStream.Seek(0L, SeekOrigin.Begin);
               mcd = MCDMng.CreateMCD(e, mergeWithExisting);
               LayerMng.SetMCDMng(MCDMng);
               if (!this.IsDgs)
               {
                    this.JobLogMng.StartLine(e.FileName + " Opening...");
                    if (!mergeWithExisting)
                    {
                         LayerMng.ClearAll();
                    }
                    // Outside DGS mode a default layer is always created after the optional clear.
                    // In DGS mode one is created only when merging.
                    LayerMng.CreateDefaultLayer();
               }
               else
               {
                    if (!mergeWithExisting)
                    {
                         LayerMng.ClearAll();
                    }
                    else
                    {
                         LayerMng.CreateDefaultLayer();
                    }

               }
               //read main header
               e.ErrorCode = mcd.ReadMcdHead();
               if (mcd.FileError(e))
               {
                    this.JobLogMng.WriteLine(true, (e.FileName + " Unknown Error at Header Pos: ") + e.pos.ToString());
                    this.JobLogMng.WriteLine(mcd.LastErrorMessage);
                    this.ReDrawAll();
                    this.App.Show(" Job failed to open.");
                    return -1;
               }
               if (mcd.fileID == 0)
               {
                    //if this is a v47 file, then we must reset the point number
                    MCDMng.SetNextPointNo(this.App.PgmSet.NextPointNumber);
                    mcd.NewToV50 = true;
               }
               MCDMng.SetFileID(false);
               if (!fastOpen)
               {
                    // The job log file is opened only on a normal open, not a fast one.
                    this.FileMng.OpenJobLogFile(mcd, JobLogMng, this.DcmMng.Product);
               }
               //read the points
               e.Error = mcd.StopOnFileWarning("Points", (int)mcd.filesizepoints, (GetModifierKeys() == Keys.Control));
               long length;
               // e.Error was just set by StopOnFileWarning from the header's point count and
               // whether Control is held. When it is set, no points are read and success becomes
               // -1.
               if (!e.Error)
               {
                    var np = mcd.filesizepoints;
                    // In recovery, up to 1000 more points than the header states are read. For
                    // example, a header count of 250 allows up to 1250 reads.
                    if (e.RecoverFile) { np += 1000; }//might be twice as many code selections for OutOfBounds
                    for (uint ipt = 0; ipt < np; ipt++)
                    {
                         e.ErrorCode = mcd.ReadSinglePoint();
                         if (e.RecoverFile)
                         {
                              if (np > 300) { e.Error = false; }//Out of bounds may have error - ignore
                              // In recovery, a bad point is stepped back, and filesizepoints is
                              // cut to the number read before it. For example, a bad point at
                              // index 812 leaves 812 points. Reading then stops without an error.
                              if (mcd.StopOnBadPoint())
                              {
                                   mcd.ReversePoint();
                                   mcd.filesizepoints = ipt;
                                   e.Error = false;
                                   break;
                              }
                         }
                         try
                         {
                              // A repeated point number throws on Add. It is logged and skipped,
                              // so the first point with that number stays.
                              mcd.MCpointlist.Add(mcd.ptno, mcd.currentPoint);
                         }
                         catch (Exception ex)
                         {
                              this.JobLogMng.WriteLine(string.Format("<GETPOINT> {0} Duplicate Point caught and ignored. POS= {1}", ex.GetType().Name, mcd.sea.pos));
                         }
                         if (e.ErrorCode > 0)
                         {
                              break;
                         }
                    }
               }
               else
               {
                    // Skipping the point read leaves the stream before the symbols, so the symbol
                    // read is skipped too.
                    success = -1;
               }
               if (success == 0)
               {
                    e.ErrorCode = mcd.ReadAllSymbols();
               }
               // Point symbols are reset whatever happened above. The layers follow in the stream
               // and are read only if no error is pending.
               mcd.ResetAllPointSymbols();
               if (!mcd.FileError(e))
               {
                    mcd.ReadLayerAndLayerData(e);
               }
               else
               {
                    this.JobLogMng.WriteLine(true, e.FileName + " Unknown Error at Pos: " + e.pos.ToString());
                    this.JobLogMng.WriteLine(mcd.LastErrorMessage);
                    this.JobLogMng.WriteLine(mcd.LastErrorWarning);
                    success = -1;
               }
               //Now see if this is the file which has its size stored at the end
               length = mcd.sea.pos - mcd.mem.Position;
               // A length mismatch is logged with the last warning. e.Error is cleared in both
               // branches, so the mismatch alone does not fail the open.
               if (success == 0 && length == 0)
               {
                    e.Error = false;
               }
               else
               {
                    this.JobLogMng.WriteLine(true, e.FileName + " File Length Incorrect: " + length.ToString());
                    this.JobLogMng.WriteLine(mcd.LastErrorWarning);
                    e.Error = false;
               }

               mcd.ClearTemporaryLists();
               var visible = true;
               // A job flagged for recovery returns 1. It skips the default layer check, the point
               // check and the display rebuild below.
               if (mcd.RecoverFile)
               {
                    success = 1;
                    e.RecoverFile = true;
               }
               else
               {
                    // The result decides whether the BASE layer is shown once the open completes.
                    visible = MCDMng.CreateDefaultLayerIfNotFound(LayerMng);
                    VerifyMCDPoints(e, true);
               }
               if (success == 0)
               {
                    if (!e.Error)
                    {
                         CurrentLayerString = mcd.currentlayer;
                         if (!fastOpen)
                         {
                              // A fast open skips the display rebuild, but still sets the current
                              // layer and the next point number.
                              mcd.highpoint = this.ReBuildDisplayEntities(mcd.highpoint, e.FileName, true, true, true);
                         }
                         LayerMng.TheLayers.SetCurrentLayer(CurrentLayerString);
                         this.MCDMng.SetNextPointNo();
                    }
                    e.Dirty = e.RecoverFile;
                    LayerMng.TheLayers.SetDirty(e.Dirty);
                    LayerMng.TheLayers.SetVisible("BASE", visible);
                    this.mcd.NewToV50 = false;
                    this.DcmMng.SetFocusPoint();
                    if (!fastOpen)
                    {
                         this.JobLogMng.FinishFileOpenMerge(e.FileName, mcd.highpoint, this.MCDMng.GetNextPointNumber());
                    }
               }

               return success;
          }

          #endregion

          /// <summary>
          /// Shortcut that both shows and logs the merge report.
          /// </summary>
          public void MergeResults(string file, string points, string range1, string range2)
          {
               MergeResults(file, points, range1, range2, true, true);
          }
          /// <summary>
          /// Builds a ten-slot ModalToolData array with the file name, the point count and, when
          /// given, the first and last point numbers; unused slots stay null. Nothing is built or
          /// logged in DGS mode, or when neither view nor log is requested.
          /// </summary>
          public void MergeResults(string file, string points, string range1, string range2, bool view, bool log)
          {
               if (log | view)
               {
                    if (this.IsDgs)
                    {
                         return;
                    }
                    this.ModalToolData = new string[10];
                    this.ModalToolData[0] = PDN_Resources.GetString("FrmAbout.Merge.Text1000") + " " + file;
                    this.ModalToolData[1] = PDN_Resources.GetString("FrmAbout.Merge.Text1010") + " " + points;
                    if (!string.IsNullOrEmpty(range1))
                    {
                         this.ModalToolData[2] = PDN_Resources.GetString("FrmAbout.Merge.Text1020") + " " + range1;
                    }
                    if (!string.IsNullOrEmpty(range2))
                    {
                         this.ModalToolData[3] = PDN_Resources.GetString("FrmAbout.Merge.Text1030") + " " + range2;
                    }
                    if (view)
                    {
                         // When viewing, a delayed rebuild is posted before the modal merge tool
                         // is added, so the drawing updates behind it.
                         this.PostCommandRebuildDelay();
                    }
                    if (view)
                    {
                         this.ToolMng.AddToolEx(new ToolModal(this.App, "About.Merge", ToolID.ToolID_MergeInfo));
                    }
                    if (log)
                    {
                         // The log gets the same lines that the modal tool shows.
                         this.JobLogMng.WriteLines(this.ModalToolData);
                    }
                    if (view)
                    {
                         // The modal tool starts last, after its data and the log entry are in
                         // place.
                         this.ToolStart("ModalToolData");
                    }
               }
          }

          ///we need to rebuild the System Layer text names using new layer ids
          public void ReBuildSystemLayers()
          {
               // Only system layers whose name passes IsLayerRangeName are visited. Each text's e
               // is replaced with the current id of the layer named in its str.
               foreach (var ln in mcd.MClayerlist.Values)
               {
                    if (ln.system && MC_Convert.IsLayerRangeName(ln.name, true))
                    {
                         foreach (var tx in ln.texts)
                         {
                              //the mcd system point handling part has saved the old layerids in ln.e - so we can get the layer name for this layerid and update the system value
                              tx.e = LayerMng.GetLayerID(tx.str);
                         }
                    }
               }
          }

     }
}
