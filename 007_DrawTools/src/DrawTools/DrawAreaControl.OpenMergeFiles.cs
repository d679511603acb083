using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

using ControlBase.CaldeLin;

using Base;

using File_MCD;
using File_MCD.ASCII;

using JaltaRa;
using JaltaRa.DataRecorder;
using DrawTools.App;
using CommonSettings.Files;

using CommonSettings;

namespace DrawTools
   {
   public partial class DrawAreaControl: IDisposable
      {
      #region OpenMerge Files

    /*  Open or Merge Frankenstein function
     *  The process of opening and merging files could do with some work to make the process consistent and result in a similar work flow for each file type.
     *  Because of limitations introduced by the MCD manager there are some unavoidable differences between file types and points and symbols display.
     */

      public int OpenMergeFile_Ascii(SerializationEventArgs e) // SaveType.Open or SaveType.Merge
         {
         int eR = 0;
         AsciiManager asciiReader = new AsciiManager(App.PgmSet, "ascii");

         //previous document must be unlocked before a new open command
         if (e.CurrentSaveType == SaveType.Open && UndoRedoManager.IsCommandActive)
            UndoRedoManager.CommitAndUnlock(DrawingUnLock());

         File_MCD.MCD asciimcd = new File_MCD.MCD(e, App.PgmSet);

         bool userCancel = false;
         // The loop runs again only when no branch breaks; every result of the dialog ends in a
         // break except an empty result set that still has items, which asks again.
         while (true)
            {
            SetPostBackData(e.FileName);

            ToolStartModalToolWithForm("AsciiOpen", 84); //Command.AsciiPreviewOpen);
            // An empty post back means the dialog was closed without accepting.
            if (PostBackMng.Count() == 0)//user cancelled 
               { userCancel = true; break; }
            else if (PostBackMng.ContainsData("Apply"))//user want to see the settings dialog again
               {
               // Apply restarts the whole open or merge command so the settings dialog is shown
               // again, and this call ends without loading anything.
               this.PostCommand(e.CurrentSaveType == SaveType.Open ? "File.Open" : "File.Merge");
               break;
               }
            else if (PostBackMng.Count() > 0)
               {
               e.ReadOnly = true;
               SetCursor();
               Platform.Execute(Base.Task.DoEvents);

               File_MCD.LX.UnitManager unitManager = new File_MCD.LX.UnitManager();

               asciiReader.SetProcessingParameters(PostBackMng.GetAll());
               asciiReader.SetUnits(unitManager);
               PostBackMng.Clear();

               bool retOk = false;
               // Any exception from the reader is reported and treated as a failed read, so
               // nothing is added to the drawing.
               try//trap 
                  { retOk = asciiReader.ProcessFile(e.FileName); }
               catch(Exception x)
                  { App.ShowAndLog(x.Message + " ASCII: ProcessFile: " + e.FileName); }

               if (retOk)
                  {
                  UndoRedoManager.StartAndLock(DrawingLock(), "Open");

                  long finalLayer = ActiveLayerID();

                  PointEditorTool pTool = new PointEditorTool(this);

                  PointDuplicates pd = new PointDuplicates();
                  pd.CurrentLayerid = finalLayer;
                  pd.SourceOfData = NewPointDataSource.ASCIIPointsFile;
                  pd.AllowDuplicates = true;
                  // Imported points are numbered from the next free point number in the host
                  // drawing.
                  pd.LoadFromAscii(asciiReader, mcd.GetNextAvailablePointNo());
                  App.PgmSet.SetFirstPointNumber(pd.GetStartPointNo(mcd.GetNextAvailablePointNo(true)));

                  InstrumentSetup instSetup = new InstrumentSetup();//this one is fake

                  System.Collections.ArrayList dataRecords = asciimcd.GetAsciiData(unitManager, asciiReader);

                  int count = 0;

                  if (pd.ResultsPointSelection)
                     pTool.StorePointDetails = true;

                  foreach (Observation obs in dataRecords)
                     {
                     // A point is created again for as long as the duplicate handling asks for it,
                     // for example after the user chooses a new number.
                     do
                        pTool.CreateNewPoint(this, instSetup, obs, pd);
                     while ( pTool.DuplicatePointProcess(this, instSetup, obs, pd, ref userCancel));

                     if(userCancel)
                        break;

                     count++;
                     }

                  // A cancel part way through rolls back every point already created in this undo
                  // step, and the count is cleared so no results are reported.
                  if (userCancel)
                     {
                     UndoRedoManager.CancelAndUnlock(DrawingUnLock());
                     count = 0;
                     }
                  else
                     {
                     if (pd.CodeToString)
                        pTool.CreateStrings(this, pd);

                     pTool.CreatePointSelection(this, pd);

                     UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                     }

                  SetCursor();

                  asciimcd.ClearTemporaryLists();
                  LayerMng.SetCurrentLayer(finalLayer);

                  CommandRebuildNow();

                  CommandZoomExtents(false, "View.All", 90, false);
                  if (!userCancel)
                     {
                     if (pd.ResultsView || pd.ResultsLog)
                        MergeResults(e.FileName, count.ToString(), null, null, pd.ResultsView, pd.ResultsLog);
                     if (pd.ResultsReport)
                        this.PostCommand("File.PrintCoords", true);

                     ToolCancel();
                     ToolResetAllStdTools("Messages");
                     ViewRefresh();
                     }
                  break;
                  }
               }
            }

         // On cancel an open is replaced with a new empty drawing so the toolstrips match an empty
         // document.
         if (userCancel)
            {
            e.Cancelled = true;
            ToolCancel();
            if (e.CurrentSaveType == SaveType.Open)
               SendCommandMessage("File.New"); // resets toolstrips etc
            }
         else
            LayerMng.SetDirty(true);

         // After an open a new undo command is started so the next edits are recorded against the
         // opened drawing.
         if (e.CurrentSaveType == SaveType.Open)
            UndoRedoManager.StartAndLock(DrawingLock(), "Open");

         return eR;
         }


      public bool OpenMergeFile_Image(SerializationEventArgs e, string layerName)
         {
         //the image code looks different because it shows a preview to the user in a second dialog
         //undo redo has to be done manually here

         bool success = true;
         // When an undo command is already running the image joins it; otherwise it gets its own
         // Merge step.
         if (UndoRedoManager.IsCommandActive)
            success = OpenMergeFile_ImageWorker(e, layerName);
         else
            {
            using (UndoRedoManager.StartAndLock(DrawingLock(), "Merge"))
               {
               success = OpenMergeFile_ImageWorker(e, layerName);
               UndoRedoManager.CommitAndUnlock(DrawingUnLock());
               }
            }

         return success;
         }
      public bool OpenMergeFile_ImageWorker(SerializationEventArgs e, string layerName)
         {
         bool success = false;
         PointD pd = DcmMng.ScreenToWorldD(DcmMng.GetScreenCentrePoint());
         MCheader jobExtents = MCDMng.JobExtents;
         // In this program the image is placed at the lower left of the job extents instead of the
         // screen centre.
         if (App.IsDGSValronia)
            pd.Copy(jobExtents.mine, jobExtents.minn);

         LayerMng.SetCurrentLayer(layerName);

         //add a new dummy image to the list, to the current layer
         //to get the images saved to the MCD
         //Drag-drop image before adding a new one -wil work in the mcd
         DrawImage di = new DrawImage(this, pd.X, pd.Y);
         di.AddObjectToDrawing();
         

         di.Front = false;
         di.Selected = false;
         App.PgmSet.GetViewSettings.DrawImages = true;

         string imageFilename = e.FileName;

         //close the stream
         e.SerializationStream.Close();
         di.ClearImages(App.Images.Items());

         //Save it to the list. Since it is saved as an embedded image it will also save to the MCD
         //This also loads a preview image into the dialog
         if (!di.SetPrimaryImage(App.Images.Items(), imageFilename, DocMng == null ? "" : DocMng.FileName))
            di.Visible = false;//not a recognised file type
         else
            {
            //Shrink it down. Some images can be very large
            di.ResizeImage(true);
            di.TextType |= MC_Constants.TextImageAttributeEnum.DrawBehind;

            //the drop object returns the cnter of the object
            //files opnened from disk have insert on the lower left
            //so we must move the image to the centre of the job or mouse coords
            double dy = di.Height / 2.0f;
            double dx = di.Width / 2.0f;

            // Scale from image pixels to world units so that the image fills the width of the job,
            // e.g. a job 200 units wide and an image 1000 pixels wide give 0.2 units per pixel.
            double pixels = jobExtents.Width() / di.Width;

            // The image is moved by half its scaled size so that it is centred on the insert point
            // instead of having its lower left corner there.
            di.Move(-dx * pixels, dy * pixels);
            di.SetRectangle(di.InsertEast, di.InsertNorth, di.Width * pixels, di.Height * pixels);

            if (di.SetTextDetail())
               {
               di.AddObjectToMCLayer();
               success = true;
               }
            }

         if (App.IsDGSValronia)
            this.PostCommand("Menu.400.433", 500);//Jump to the last layer of the file

         return success;
         }//OpenMergeFile_ImageWorker


      public int OpenMergeFile_SVG(SerializationEventArgs e, string layerName, PointD scale, int layerType, int colour, string product)
         {
         int eR = 0;
         using (File_MCD.SVG.SvgManager svgManager = new File_MCD.SVG.SvgManager(Owner, App.PgmSet, scale, product))
            {

            if(svgManager != null)
               svgManager.OpenSvg(e, (float)DcmMng.pixelsPerInchX, (float)DcmMng.pixelsPerInchY);

            using (File_MCD.MCD svgmcd = new File_MCD.MCD(e, App.PgmSet))
               {
                // the svg or any saved valronia data as external embedded data may have used its own ids
               // that will clash with internal Ids
              
                  if(mcd != null)
                     svgmcd.ResetIDs(mcd.NextId(), mcd.NextLayerId());
               svgManager.CreateMcdEntities(svgmcd, layerName, layerType, colour,
                  App.Routing.RolesItems, App.Routing.AliasItems, string.IsNullOrEmpty(product));

               // Only an undoable open that is not already inside a command gets its own undo
               // step; a merge runs inside the active command.
               if (e.IsUndoRedo && e.CurrentSaveType == SaveType.Open 
                  && !UndoRedoManager.IsCommandActive)//false on a merge
                  {
                  using (UndoRedoManager.StartAndLock(DrawingLock(), "Merge"))
                     {
                     OpenMergeFile(e, svgmcd, "SVG");
                     svgmcd.FinalAndClear();
                     UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                     }
                  }
               else
                  OpenMergeFile(e, svgmcd, "SVG");
               }
            }

         return eR;
         }//OpenMergeFile_SVG


      public void OpenMergeFile_LandXML(SerializationEventArgs e)
         {
         File_MCD.LX.LandXMLManager xmlManager = new File_MCD.LX.LandXMLManager(App.PgmSet);
         File_MCD.LX.LandXML lx = null;
         if (xmlManager != null)
            lx = xmlManager.OpenLandXML(e.FileName);

         using (File_MCD.MCD mergemcd = new File_MCD.MCD(e, App.PgmSet))
            {
            xmlManager.SetMcd(mergemcd);
            mergemcd.SetLXData(lx);


            //previous document must be unlocked before a new open command
            if (e.CurrentSaveType == SaveType.Open && UndoRedoManager.IsCommandActive)
               UndoRedoManager.CommitAndUnlock(DrawingUnLock());

            //we may want to warn the user if the units are not the same as we require 
            //to do that it is easier to get the units here and keep them in a string rather than to go
            //back to LandXML every time. What a pain!
            File_MCD.LX.UnitManager unitManager = lx.GetUnitManager();

            SetPostBackData(e.FileName);

            if (IsDgs)
               {
               //do nothing for the player when there is no valid data
               if ((mergemcd.lxData.Items != null) && unitManager.ValidUnits)
                  OpenMergeFile_LandXMLWorker(e, xmlManager, lx, mergemcd);
               // command sequence ends here
               }
            else
               {
               ToolStartModalToolWithForm("LandXMLOpen", 62);//Command.LandXMLPreviewOpen
               if (PostBackMng.Count() == 0)//user cancelled 
                  {
                  e.Cancelled = true;
                  ToolCancel();
                  }
               else if (PostBackMng.ContainsData("Apply"))//user want to see the settings dialog again
                  {
                  this.PostCommand(e.CurrentSaveType == SaveType.Open ? "File.Open" : "File.Merge");
                  }
               else if (PostBackMng.Count() > 0 && mergemcd.lxData.Items != null && unitManager.ValidUnits)
                  { 
                  OpenMergeFile_LandXMLWorker(e, xmlManager, lx, mergemcd);
                  // command sequence ends here 
                  } 
               }
            }//using mergemcd

         if (e.CurrentSaveType == SaveType.Open)
            UndoRedoManager.StartAndLock(DrawingLock(), "OpenXML");

         return ;
         }//OpenMergeFile_LandXML


      public void OpenMergeFile_LandXMLWorker(SerializationEventArgs e, File_MCD.LX.LandXMLManager xmlManager, File_MCD.LX.LandXML lx, File_MCD.MCD mergemcd)
         {
         SetCursor();
         Platform.Execute(Base.Task.DoEvents);

         DocMng.MergeFileName = e.FileName;
         // The next free point number is saved here and put back after the merge, because the
         // merge sets its own first point number.
         uint sPointNo = mcd.GetNextAvailablePointNo();
         long finalLayer = ActiveLayerID();

         UndoRedoManager.StartAndLock(DrawingLock(), "MergeXML");

         AsciiManager asciiReader = new AsciiManager(App.PgmSet, "landxml");

         //  Only interactive programs fill the GC and DD form fields
         if (!IsDgs)
            asciiReader.SetProcessingParameters(PostBackMng.GetAll());

         //configure the unit manager for landxml processing
         xmlManager.SetProcessingParameters(asciiReader, IsDgs);

         //configure the pt duplicates manager for landxml processing
         //These form fields are only populated for interactive programs user in MCDlgs are hardcoded
         xmlManager.pointDuplicateData.CurrentLayerid = finalLayer;
         xmlManager.pointDuplicateData.SourceOfData = NewPointDataSource.LandXML;
         xmlManager.pointDuplicateData.LoadCodes = false;
         xmlManager.pointDuplicateData.AllowDuplicates = true;
         xmlManager.pointDuplicateData.StationCode = NameMng.GetNameString("Code.STN", App.PgmSet.DefaultStationCode);
         xmlManager.pointDuplicateData.ConfigureLandXML(asciiReader, mcd.GetNextAvailablePointNo(), IsDgs);
         App.PgmSet.SetFirstPointNumber(xmlManager.pointDuplicateData.PointStart);

      //main action
         PrintFieldFile pFieldFile = null;
         FileMng.OpenMergeFile_LandXML(this, xmlManager, lx, ref pFieldFile);

      //clean up all files and readers
         PostBackMng.Clear();
         UndoRedoManager.CommitAndUnlock(DrawingUnLock());
         App.PgmSet.SetFirstPointNumber(sPointNo);

         SetCursor();

         mergemcd.ClearTemporaryLists();
         xmlManager.Dispose();

         LayerMng.SetCurrentLayer(finalLayer);

         //we seem to have to add these here since we are not going through the open code
         CommandRebuildNow();


         CommandZoomExtents(false);

      //Show the results of the merge
         if (xmlManager.pointDuplicateData.ResultsView || xmlManager.pointDuplicateData.ResultsLog)
            {
            //find the first new point and last points created
            uint count = mergemcd.filesizepoints + xmlManager.pointDuplicateData.NewPointCount;
            MergeResults(e.FileName, count.ToString(), null, null, 
                  xmlManager.pointDuplicateData.ResultsView, 
                  xmlManager.pointDuplicateData.ResultsLog);
            }

         if (!IsDgs)
            {
            if (xmlManager.pointDuplicateData.ResultsReport)
               this.PostCommand("File.PrintCoords", true);

            if (xmlManager.pointDuplicateData.ResultsFieldReport && pFieldFile != null)
               pFieldFile.OpenPrintFile();
            }
         LayerMng.SetDirty(true);

         ToolCancel();
         ToolResetAllStdTools("Messages");
         ViewRefresh();

         DocMng.MergeFileName = "";
         }//OpenMergeFile_LandXMLWorker 


      public void OpenMergeFile_AS5(SerializationEventArgs e)
         {
         using (File_MCD.MCD mergemcd = new File_MCD.MCD(e, App.PgmSet, useDJV: true))
            {
         //something wrong with ID resetting, the current id's are from the previous file at a 
         //higher value than the IDs we are trying to merge. I dont know why this is when new file we
         //resetting the ids in the new file!
            mergemcd.ResetIDs(MCDMng.GetLastEntityID() + 1, MCDMng.GetLastLayerID() + 1);

            // A failed header stops the merge before an undo step is started, so the drawing is
            // unchanged.
            e.ErrorCode = mergemcd.GetAS5Head();
            if( mergemcd.FileError(e ) )
               {
               JobLogMng.WriteLine(true, e.FileName + " Unknown Error at Header Pos: " + e.pos.ToString());
               JobLogMng.WriteLine(mergemcd.LastErrorMessage);

               ReDrawAll();
               App.Show(" Merge Input Job failed to open");
               return;
               }

            using (UndoRedoManager.StartAndLock(DrawingLock(), "Merge"))
               {
               mergemcd.NewPointLists();
               e.ErrorCode = mergemcd.LoadUniqueLayersAndEntities("POINT");

               OpenMergeFile(e, mergemcd, "AS5");

               mergemcd.FinalAndClear();

               UndoRedoManager.CommitAndUnlock(DrawingUnLock());
               }
            }

         return;
         }//OpenMergeFile_AS5


      public void OpenMergeFile_MCD(SerializationEventArgs e)
         {
         using (File_MCD.MCD mergemcd = new File_MCD.MCD(e, App.PgmSet, useDJV: true))
            {
         //something wrong with ID resetting, the current id's are from the previous file at a 
         //higher value than the IDs we are trying to merge. I dont know why this is when new file we
         //resetting the ids in the new file!
            mergemcd.ResetIDs(MCDMng.GetLastEntityID() + 1, MCDMng.GetLastLayerID() + 1);

            e.ErrorCode = mergemcd.ReadMcdHead();
            if( mergemcd.FileError(e ) )
               {
               JobLogMng.WriteLine(true, e.FileName + " Unknown Error at Header Pos: " + e.pos.ToString());
               JobLogMng.WriteLine(mergemcd.LastErrorMessage);
               //file not Opened 
               return;
               }

            using (UndoRedoManager.StartAndLock(DrawingLock(), "Merge"))
               {
               OpenMergeFile(e, mergemcd, "MCD");

               mergemcd.FinalAndClear();

               UndoRedoManager.CommitAndUnlock(DrawingUnLock());
               }
            }
         }//OpenMergeFile_MCD


      public void CreateMcd(SerializationEventArgs e)
         {
         if (MCDMng.GetMcd() == null)
            {
            mcd = MCDMng.CreateMCD(e);
            LayerMng.SetMCDMng(MCDMng);
            }
         }//CreateMcd


      public void OpenMergeFile(SerializationEventArgs e, File_MCD.MCD mergemcd, string fileext)
         {
         uint largestPointNumber = 0;
         bool bGood = true;
         if (!IsDgs)
            JobLogMng.StartLine(e.FileName + " Merging...");
         
         
         CreateMcd(e);

         Dictionary<UInt32, File_MCD.MCfilept> mergePointArray = new Dictionary<UInt32, File_MCD.MCfilept>();
         Dictionary<Int64, File_MCD.MClayer> mergeLayerArray = new Dictionary<Int64, File_MCD.MClayer>();

         switch (fileext)
            {
            case "SYM":
               string fileType = MCDtools.GetFileType(e.FileName);
               string[] wLogMessages = new string[16];

               LayerMng.CreateDefaultLayer();

               SymbolBase symbol = null;
               if (LayerMng.OpenSymbolLinestyleTTLFile(e.FileName, fileType, wLogMessages, ref symbol))
                  {
                  LayerMng.UnSelectAll();
                  LayerMng.SetDirty(true);

                  JobLogMng.LogOpenMergeMessages(e.FileName, fileType, wLogMessages);
                  }
               break;
            case "XML": // see OpenMergeFile_LandXML
               break;
            case "DXF":
            case "AS5":
            case "SVG":
               // For these formats the points are already held in memory, so the count comes from
               // the list and not from a file header.
               mergemcd.filesizepoints = (uint)mergemcd.MCpointlist.Count;
               foreach (UInt32 key in mergemcd.MCpointlist.Keys)
                  {
                  MCfilept pt = mergemcd.GetFilePoint(key);
                  // A key whose point cannot be fetched is left out without stopping the merge.
                  if(pt!=null)
                     mergePointArray.Add(key, pt);
                  }
               break;
            case "MCD":
               for (int index = 0; index < mergemcd.filesizepoints; index++)
                  {
                  e.ErrorCode = mergemcd.ReadSinglePoint();

                  try
                     {
                     // Adding an existing key throws; the duplicate point is logged and skipped
                     // and the read continues.
                     mergePointArray.Add(mergemcd.ptno, mergemcd.currentPoint);
                     }
                  catch (Exception x)
                     { JobLogMng.WriteLine(string.Format("<GETPOINT> {0} Duplicate Point caught and ignored. POS= {1}", x.GetType().Name, mergemcd.sea.pos)); }

                  // A read error stops the point loop early, so only the points read before it are
                  // merged.
                  if (e.ErrorCode > 0)
                     break;
                  }

               //read all symbols.
               e.ErrorCode = mergemcd.ReadAllSymbols();
               if (mergemcd.FileError(e))
                  {
                  JobLogMng.WriteLine(true, e.FileName + " Unknown Error at Pos: " + e.pos.ToString());
                  JobLogMng.WriteLine(mergemcd.LastErrorMessage);
                  //file not Opened 
                  }
               else
                  {
                  //merge new symbols which have a unique name into the host mcd
                  mcd.MergeNewSymbols(MC_Constants.SymbolType.Symbol, mergemcd.MCsymbollist);
                  mcd.MergeNewSymbols(MC_Constants.SymbolType.Linestyle, mergemcd.MClinestylelist);
                  }

               if (!mergemcd.FileError(e))
                  { mergemcd.ReadLayerAndLayerData(e); } 

               long rest = 0;
               // Any bytes left between the reader position and the stream position mean the file
               // length does not match its header; the merge is then abandoned, since bGood blocks
               // every step below.
               if (mergemcd.ValidReader())
                  rest = mergemcd.sea.pos - mergemcd.mem.Position;

               mergemcd.Final();

               if (rest != 0)
                  {
                  JobLogMng.WriteLine(true, e.FileName + " File Length Incorrect: " + rest.ToString());
                  bGood = false;
                  }
               break;
            } 

         if (bGood)
            {
            e.ErrorCode = 0;
            // The host id counters are pushed past the merged file's ids so new entities created
            // after the merge do not reuse an id brought in from the file.
            if (mergemcd.LastId > mcd.LastId)
               mcd.LastId = mergemcd.LastId + 1;
            if (mergemcd.LastLayerId > mcd.LastLayerId)
               mcd.LastLayerId = mergemcd.LastLayerId + 1;

            foreach (Int64 key in mergemcd.MClayerlist.Keys)
               {
               MClayer layert = mergemcd.GetMCLayer(key);
               // Range and job header layers describe the merged file itself and are not copied
               // into the host drawing.
               if (!MC_Constants.IsRangeLayer(layert.name) && 
                    !MC_Constants.IsJobHeaderLayer(layert.name))
                  mergeLayerArray.Add(key, layert);
               }
            int symbolindex = 0;
            // Symbol indexes are resolved against the host symbol list, because the index stored
            // in the merged file points into its own list and can differ.
            foreach (MCfilept pt in mergePointArray.Values)
               {
               symbolindex = mcd.GetSymbolIndex(pt.code);
               if (pt.circle != symbolindex)
                  pt.circle = symbolindex;
               }
            // The offset must be read before any merged point is added to the host list, otherwise
            // the highest number would already include the new points.
            mcd.GetHighestPointNo(ref largestPointNumber);
            foreach (MCfilept pt in mergePointArray.Values)
               {
               if (mergemcd.highpoint < pt.ptno)
                  mergemcd.highpoint = pt.ptno;
               if (mergemcd.lowpoint > pt.ptno)
                  mergemcd.lowpoint = pt.ptno;

               // Merged point numbers are offset by the host's highest point number so they can
               // never collide with existing keys, e.g. host high 500 and merged point 12 becomes
               // 512. The low and high values are recorded before the offset so the results report
               // can add the same offset back.
               pt.ptno += largestPointNumber;
               mcd.MCpointlist.Add(pt.ptno, pt);
               }

            string [] sLista = mcd.GetAllSymbols(MC_Constants.SymbolType.Linestyle);

            foreach (MClayer layert in mergeLayerArray.Values)
               {
               // Layers are updated with the same offset as the points so their entity references
               // still match the renumbered points.
               layert.UpdatePriorToDataMerge(largestPointNumber);

               // An internal layer name may already exist in the host; the name is changed until
               // it is unique before the layer is added.
               if (MC_Constants.IsInternalLayer(layert.name))
                  {// this should not be
                  string tempName = layert.name;
                  while( GetMCLayerByName(tempName) != null)
                     CStools.SetValidName(ref tempName, MC_Constants.LayerNameLength, true);

                  layert.name = tempName;
                  layert.parentname = tempName;
                  }

               long layer = LayerMng.GetLayerID(layert.name);  // 01-01-09
               // A layer is created only when it is internal or no host layer of that name exists;
               // otherwise its contents are appended to the host layer with the same name.
               if (MC_Constants.IsInternalLayer(layert.name) || layer < 0)
                  {
                  // Line types are checked against the host linestyle list, which was read before
                  // any merged layer was added.
                  mergemcd.ResetLayerLineType( sLista, layert);

                  mcd.AddUniqueLayerByName(0, layert);

                  // Internal layers are linked back to their parent polyline layer, but only when
                  // that parent exists in the host.
                  if (MC_Constants.IsInternalLayer(layert.name))
                     {
                     string parentName = layert.GetPolylineParentLayerName();
                     long parentID = LayerMng.GetLayerID(parentName);
                     if (parentID > -1)
                        {
                        layert.ParentID = parentID;
                        layert.parentname = parentName;
                        }
                     }

                  }
               else
                  {
                  mcd.AddToExistingLayer(layer, layert);
                  }
               }

            if (!DcmMng.IsDGS)
               CommandRebuild("none", false, false, true, true);
            // SVG merges keep the current view instead of zooming to the extents.
            if (fileext != "SVG")
               CommandZoomExtents();

            // Results are reported only for a merge, since an open has no existing drawing to
            // compare against.
            if (e.CurrentSaveType != SaveType.Open)
               MergeResults(e.FileName, mergemcd.filesizepoints.ToString(), (largestPointNumber + mergemcd.lowpoint).ToString(), (largestPointNumber + mergemcd.highpoint).ToString());

            // The host ids are reset after the merge so later entities are numbered after
            // everything just added.
            mcd.ResetIDs();
            LayerMng.SetDirty(true);

            if (!DcmMng.IsDGS)
               {
               ClearAllTools("NewFile");
               if (!DcmMng.PaintMng.SuspendViewRefresh)
                  ViewRefresh();
               }//!IsDGS
            }

         return;
         }//OpenMergeFile


      public void ClearAllTools(string why)
         {
         ToolCancel(false);
         ToolResetAllStdTools(why);
         ToolResetAllExtraTools(why);

         TimeSpan ts = DateTime.Now - runTime;
         ShowBalloon("DGS.Time.Running", new object[] { ts.Hours, ts.Minutes });
         return;
         }//ClearAllTools
      #endregion

      #region OpenFile
      //This command code has side on to much code in it, it totally blurs the responsibility of this routine
      //It is also a special mcd file load, since no points are loaded.
      public int OpenFile_AS5(SerializationEventArgs e)
         {
         int returnValue = 0;

         SetCursor();
         e.SerializationStream.Seek(0, SeekOrigin.Begin);

         mcd = MCDMng.CreateMCD(e);

         LayerMng.ClearAll();//does not reset line and symbol lists

         if (!IsDgs)//hide for dgs
            JobLogMng.StartLine(e.FileName + " Opening...");

         SetCursor();

         e.ErrorCode = mcd.GetAS5Head();
         if( mcd.FileError(e ) )
            {
            JobLogMng.WriteLine(true, e.FileName + " Unknown Error at Header Pos: " + e.pos.ToString());
            JobLogMng.WriteLine(mcd.LastErrorMessage);
            
            ReDrawAll();
            App.Show(" Job failed to open");
            return -1;
            }

         // A file id of zero means the file uses the older point numbering, so the numbers are
         // taken from the program settings.
         if (mcd.fileID == 0) //we have convert to new point ID
            {
            mcd.SetNextPointNo(App.PgmSet.NextPointNumber);
            mcd.NewToV50 = true;//We are not writing out here only reading
            }

         MCDMng.SetFileID(false);

         mcd.GetEntityLayers(); 

         int index = 0;
         e.ErrorCode = mcd.GetImportFileLayer(index++);
         // Layers are read by index until the reader returns an error code, which ends the list.
         while (returnValue == 0 && e.ErrorCode == 0)
            {
            mcd.AddUniqueLayerByName(mcd.layer);
            mcd.CheckCurrentLayer();
            e.ErrorCode = mcd.GetImportFileLayer(index++);
            }
         mcd.NewPointLists();
         foreach (MClayer layert in mcd.MClayerlist.Values)
            mcd.GetImportEntities(layert, "POINT");

         mcd.ClearTemporaryLists();
         mcd.ResetAllPointSymbols();

         if (returnValue == 0 && !e.Error)
            {
            mcd.highpoint = ReBuildDisplayEntities(mcd.highpoint, e.FileName, true, true, true);
            MCDMng.JobExtents.Transfer_M_S();

            MCDMng.SetNextPointNo();
                                                
            CurrentLayerString = mcd.currentlayer;
            TheLayers.SetCurrentLayer(CurrentLayerString);//1dec01
            }

         if (returnValue == 0)
            {
            // A recovered file is marked dirty so it will be saved; a normal open starts clean.
            e.Dirty = e.RecoverFile;
            TheLayers.SetDirty(e.Dirty);
            mcd.NewToV50 = false;

            JobLogMng.FinishFileOpenMerge( e.FileName, mcd.highpoint, MCDMng.GetNextPointNumber());
            }

         return returnValue;
         }//OpenFile_AS5

      public int OpenMergeFile_Symbol(SerializationEventArgs e)
         {
         int returnValue = 0;
         using (File_MCD.MCD mergemcd = new File_MCD.MCD(e, App.PgmSet, useDJV: true))
            {

            if (UndoRedoManager.IsCommandActive)
               OpenMergeFile(e, mergemcd, "SYM");
            else
               {
               using (UndoRedoManager.StartAndLock(DrawingLock(), "Merge"))
                  {
                  OpenMergeFile(e, mergemcd, "SYM");
                  mergemcd.FinalAndClear();
                  UndoRedoManager.CommitAndUnlock(DrawingUnLock());
                  }
               }
            }

         if (DcmMng.IsDGS)
            {
            if (DcmMng.DGS.IsDGSLathe)//turned "G" clip the data
               {
               System.Collections.SortedList layerlist = new System.Collections.SortedList(16);

               LayerMng.UpdateExtents(false, false);
               double n = MCDMng.GetMcd().MChead.maxn;
               double e1 = MCDMng.GetMcd().MChead.mine;
               // A symbol whose extents are off the work origin is moved back by its minimum east
               // and maximum north.
               if (n > 0.001 || e1 < 0.001)
                  {
                  // clip it to fit in the Work area, see if this works
                  //we know that the symbol was created correctly. this seems the simplest solution
                  LayerMng.MoveAllEntities(layerlist, false, e1 * -1.0, n * -1.0, 0, false, false);
                  UpdateRelatedEntities(layerlist);
                  }
               //remove any text, like code creation codes or descriptions
               MCDMng.DeleteAllEntitiesByType(LayerMng, typeof(DrawText));
               MCDMng.GetMcd().Dump();
               }
            }
         else
            PostCommandRebuild();

         return returnValue;
         }//OpenMergeFile_Symbol


      public int OpenFile_SymbolLinestyleTTL(SerializationEventArgs e)
         {
         int returnValue = 0;
         SetCursor();

         mcd = MCDMng.CreateMCD(e);
         LayerMng.ClearAll();
         LayerMng.CreateDefaultLayer();

         if (!IsDgs)
            JobLogMng.StartLine(e.FileName + " Opening...");

         string fileType = MCDtools.GetFileType(e.FileName);
         string[] wLogMessages = new string[16];

         SymbolBase symbol = null;
         if( LayerMng.OpenSymbolLinestyleTTLFile(e.FileName, fileType, wLogMessages, ref symbol) )
            {
            returnValue = 0;
            LayerMng.UnSelectAll();
            LayerMng.SetDirty(false);
            JobLogMng.LogOpenMergeMessages(e.FileName, fileType, wLogMessages);

            JobLogMng.FinishFileOpenMerge( e.FileName, mcd.highpoint, MCDMng.GetNextPointNumber());
            CommandZoomExtents();            

            if (e.CurrentSaveType == SaveType.Open)
               {
               App.PgmSet.GetViewSettings.DrawText = true;
               App.PgmSet.GetViewSettings.PointNo = false;
               App.PgmSet.GetViewSettings.PointCode = false;
               
               // A plotsheet opens on its border layer.
               if (e.IsFileOfType(FileExtensionType.Plotsheet))
                  CurrentLayerString = LayerMng.SetCurrentLayer("BORDER");//Layer 02
               }
            }

         PostCommandRebuild();

         return returnValue;
         }//OpenFile_SymbolLinestyleTTL

      public int OpenFile_DXF(SerializationEventArgs e, bool mergeWithExisting, string defaultCode, bool fastOpen)
         {
         int returnValue = 0;

         SetCursor();
         e.SerializationStream.Seek(0, SeekOrigin.Begin);

         mcd = MCDMng.CreateMCD(e, mergeWithExisting);
         //I am a little confused if this is the solution
         LayerMng.SetMCDMng(MCDMng);

         if(! IsDgs)
            {
            JobLogMng.StartLine(e.FileName + " Opening...");
            if (!mergeWithExisting)
               LayerMng.ClearAll();
            }
         else
            {
            if (!mergeWithExisting)
               LayerMng.ClearAll();//does not reset line and symbol lists
            else
               LayerMng.CreateDefaultLayer();
            }

         e.ErrorCode = mcd.GetDXFHead();
         if( mcd.FileError(e ) )
            {
            JobLogMng.WriteLine(true, e.FileName + " Unknown Error at Header Pos: " + e.pos.ToString());
            JobLogMng.WriteLine(mcd.LastErrorMessage);
            
            ReDrawAll();
            App.Show(" Job failed to open");
            return -1;
            }

         if (mcd.fileID == 0) //we have convert to new point ID
            {
            MCDMng.SetNextPointNo(App.PgmSet.NextPointNumber);//571
            mcd.NewToV50 = true;//We are not writing out here only reading
            }

         MCDMng.SetFileID(false);

         DXFConverter dxfConverter = new DXFConverter(this, DXFConverter.ConverterType.ColourIndexReverse);
         mcd.GetEntityLayers();

         int index = 0;
         e.ErrorCode = mcd.GetImportFileLayer(index++);
         while (returnValue == 0 && e.ErrorCode == 0)
            {
            mcd.AddDXFLayer(dxfConverter.GetColourName(mcd.layer.colour));
            e.ErrorCode = mcd.GetImportFileLayer(index++);
            }
         dxfConverter.Dispose();

         DXFConverter textStyleConverter = new DXFConverter(this, DXFConverter.ConverterType.TextStyleReverse);
         
         foreach (MClayer layert in mcd.MClayerlist.Values)
            {
            mcd.GetImportEntities(layert, defaultCode);

            // DXF font names are upper cased before they are mapped back to program text style
            // names.
            foreach (MCtext t in layert.texts)
               {
               if (!string.IsNullOrEmpty(t.font))
                  t.font = textStyleConverter.GetName(t.font.ToUpper());
               }
            }
            
         if (App.PgmSet.GetGeneralSettings.DXFCodeIsLayer)
            mcd.SetPointCodesToLayerName();
         
         mcd.ResetAllPointSymbols();
         if (returnValue == 0 && !e.Error)
            {
            mcd.highpoint = ReBuildDisplayEntities(mcd.highpoint, e.FileName, true, true, true);
            MCDMng.JobExtents.Transfer_M_S();

            MCDMng.SetNextPointNo();

            CurrentLayerString = mcd.currentlayer;
            TheLayers.SetCurrentLayer(CurrentLayerString);
            CommandZoomExtents();

                      
            if (mcd.IsSurfaceListInUse)
               {
               //these functions are essentially beginvoked to drawarea so references should still be ok
               CommandRebuildSurfaces(mcd);
               CommandRebuildSurfaceDisplayEntities();
               }
            }

         mcd.ClearTemporaryLists();
         textStyleConverter.Dispose();

         if (returnValue == 0)
            {
            e.Dirty = e.RecoverFile;
            LayerMng.SetDirty(true);
            mcd.NewToV50 = false;

            JobLogMng.FinishFileOpenMerge( e.FileName, mcd.highpoint, MCDMng.GetNextPointNumber());
            }

         // A fast open rebuilds in the background; otherwise the rebuild is posted with a delay.
         if (fastOpen)
            CommandRebuildBackWorker("DGS", false, false, true);
         else
            PostCommandRebuildDelay();

         return returnValue;
         }

      public void CommandRebuildSurfaces(File_MCD.MCD mcdin)
         {
         if (!mcdin.IsSurfaceListInUse)
            return;

         PointDuplicates pd = new PointDuplicates();
         PointEditorTool pTool = new PointEditorTool(this);

         var surfaceData = MCDMng.GetJobSurfacesReadOnly();

         bool something = false;
         foreach (string name in mcdin.GetSurfaceLayerNames())
            {
            pd.ResultsPointSelectionName = name;
            pd.ResultsPointSelection = true;
            long layer = LayerMng.GetLayerID(name);
            // Each surface is built from a point selection of only its own layer, so the used
            // layers are reset on every pass.
            pTool.LayersUsed.Clear();
            pTool.LayersUsed.Add(layer, true);
            pTool.CreatePointSelection(this, pd);
            if (MCDMng.UpdateJobSurface(name, name, true, false))
               something = true;
            }

         // The terrain is updated once after all surfaces, and something records whether any
         // surface changed.
         CommandTerrainUpdate(null, null, false, false, false, 0, ref something, false);
         }//CommandRebuildSurfaces

      #endregion
      }
   }//nameSpace
