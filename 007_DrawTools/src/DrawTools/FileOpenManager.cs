/*
 * Produces preview thumbnails and symbol geometry from files for a file browser. SetPreview
 * records the calling menu key, and that key then decides the blank preview image, the shrink
 * factor and which file types LoadFolderFiles lists. Images, folders and the "..." entry are drawn
 * straight onto the caller's preview bitmap. Symbol, Valronia and DXF files are first loaded into
 * one shared MCD object and copied into the layer manager, so SetNewFileManagers or
 * SetFileManagers must run before CreatePreview or GetGeometryAsSymbol. Each load resets the
 * shared MCD and clears the layers, so only the last file loaded is held at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Base;
using Base.Drawing;
using Base.Images;
using CommonSettings;
using CommonSettings.Files;
using DrawTools;
using DrawTools.App;
using JaltaRa;
using System.Collections.Concurrent;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FileOpenManager : IDisposable
    {
        /// <summary>
        /// Set in the constructor and nulled by Clear, so nothing here can reach images or settings
        /// through it after Clear.
        /// </summary>
        private AppManager App;
        private CurrentSettings PgmSet;
        private LayerManager LayerMng;		// -----layers for files
        private MCDManager MCDMng;			// -----single file
        /// <summary>
        /// Set by SetPreview; when true the blank preview image is taken from the "dgs" image
        /// library.
        /// </summary>
        private bool IsDGS;
        /// <summary>
        /// Holds the last list returned by either LoadFolderFiles overload.
        /// </summary>
        private string[] folderfiles;
        /// <summary>
        /// Calling menu key set by SetPreview; "Menu.152" and "Menu.154" change both the blank
        /// preview image and the file type list.
        /// </summary>
        private string parent = "";
        private string imageLibraryKey = "";
        private string filePreviewBlank = "FileStorage.File-Preview";
        /// <summary>
        /// Scale handed to the layer manager for symbol and geometry previews; only SetPreview and
        /// SetPreviewBlank set it, so it stays 0 until SetPreview runs.
        /// </summary>
        double factorShrink;
        //=====================================================
        public FileOpenManager(AppManager AppIn)
        {
            App = AppIn;
            PgmSet = AppIn.PgmSet;
            LayerMng = null;
            MCDMng = null;
        }
        //=====================================================
        public void Dispose()
        {
            // The managers are disposed first because Clear only drops their references.
            ClearFileManagers(true);
            Clear();
        }
        //=====================================================
        public void Clear()
        {
            // Drops references without disposing the file managers; Dispose disposes them
            // before calling this.
            App = null;
            PgmSet = null;
            ClearFileManagers(false);
        }
        //=====================================================
        public void ClearFileManagers(bool dispose)
        {
            if (dispose)
            {
                if (LayerMng != null)
                {
                    LayerMng.Dispose();
                }
                if (MCDMng != null)
                {
                    MCDMng.Dispose();
                }
            }
            LayerMng = null;
            MCDMng = null;
        }
        //=====================================================
        public void SetNewFileManagers(DrawAreaControl drawArea)
        {
            // Both managers are built on the same draw area, and SetFileManagers links the MCD
            // manager into the layer manager.
            this.SetFileManagers(new LayerManager(drawArea, App), new MCDManager(drawArea));
            // Must follow SetFileManagers, because LayerMng is null until that call assigns it.
            LayerMng.PreviewFilesOnly = true;
        }
        //=====================================================
        public void SetFileManagers(LayerManager lay, MCDManager mcdMng)
        {
            LayerMng = lay;
            MCDMng = mcdMng;
            // The layer manager works through this MCD manager; CreateResetManagerObjects makes
            // this link again after it swaps the MCD object.
            LayerMng.SetMCDMng(MCDMng);
        }
        //=====================================================
        //=====================================================
        public void SetPreview(string parentFunction)
        {
            parent = parentFunction;
            IsDGS = false;
            imageLibraryKey = "";
            factorShrink = 1.0;
            this.SetPreviewBlank();
        }
        //=====================================================
        public void SetPreview(string parentFunction, bool isDGS)
        {
            parent = parentFunction;
            IsDGS = isDGS;
            imageLibraryKey = IsDGS ? "dgs" : "";
            factorShrink = 0.5;
            this.SetPreviewBlank();
       }
        //=====================================================
        public void SetPreviewBlank()
        {
            filePreviewBlank = "FileStorage.File-Preview";
            if (parent == "Menu.150")
            {
            }
            else if (parent == "Menu.152")
            {
                filePreviewBlank = "FileStorage.File-Preview-Tool";
                factorShrink = 0.6;
            }
            else if (parent == "Menu.154")
            {
                filePreviewBlank = "FileStorage.File-Preview-Tool";
                factorShrink = 0.6;
            }
        }
        //=====================================================
        public BitmapObject GetEmptyPreviewBitmap()
        {
            // Looks up the blank preview key in the library chosen by imageLibraryKey, which is
            // either empty or "dgs".
            return this.App.Images.Items(imageLibraryKey).GetFullCloneImageObject(filePreviewBlank);
        }
        //=====================================================
        public string[] LoadFolderFiles(ArrayList files)
        {
            ArrayList list = new ArrayList();
            foreach (string f in files)
            {
                if (File.Exists(f))
                {
                    list.Add(f);
                }
            }
            folderfiles = new string[list.Count];
            int i = 0;
            foreach (string f in list)
            {
                folderfiles[i] = f;
                i++;
            }
            return folderfiles;
        }
        //=====================================================
        public string[] LoadFolderFiles(string folder, bool allFiles, ref string errorMessage, bool subfolder)
        {
            string[] typelist;
            try
            {
                typelist = CSconstants.FileTypesDGSTools;
                if (parent == "Menu.152")
                {
                }
                else if (parent == "Menu.154")
                {
                }
                else
                {
                    if (!allFiles)
                    {
                        typelist = CSconstants.FileTypesRead;
                    }
                    else
                    {
                        typelist = CSconstants.FileTypesReadPlusBackup;
                    }
                }
                folderfiles = Utility.GetMatchingFilesAndFolders(folder, typelist, ref errorMessage, true, subfolder);
            }
            catch
            {
                // Any exception returns null rather than an array, so callers must handle null as
                // well as an empty list; folderfiles then keeps its previous value.
                return null;
            }
            return folderfiles;
        }
        //=====================================================
        public bool CreatePreview(DrawAreaControl drawArea, string fileName, BitmapObject preview)
        {
            // Defaults previewBitmapStyle to false, so Valronia and DXF previews go through
            // GetViewAsBitmap.
            return this.CreatePreview(drawArea, fileName, preview, false);
        }
        /// <summary>
        /// Draws one browser entry onto the given bitmap. "..." (compared ignoring case) shows
        /// "[up]", a directory shows "[...]", and any other path is dispatched on its extension
        /// type. Returns false only when LoadGeometry rejects a Valronia or DXF file.
        /// </summary>
        public bool CreatePreview(DrawAreaControl drawArea, string fileName, BitmapObject preview, bool previewBitmapStyle)
        {
            bool ret = true;
            IFormatter formatter = new BinaryFormatter();
            if (String.Compare(fileName, "...", StringComparison.OrdinalIgnoreCase) == 0)
            {
                using (GraphicsObject gImage = Platform.GetGraphics(preview, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.SingleBitmapImageThumbNail)))
                {
                    DrawingToolsEx.DrawText(gImage, "[up]",preview.Size.Width, (preview.Size.Height * 10) / 8);
                }
            }
            else if (Directory.Exists(fileName))
            {
                using (GraphicsObject gImage = Platform.GetGraphics(preview, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.SingleBitmapImageThumbNail)))
                {
                    DrawingToolsEx.DrawText(gImage, "[...]",preview.Size.Width, (preview.Size.Height * 10) / 8);
                }
            }
            else
            {
                // The stream is opened before the type is known because SerializationEventArgs
                // needs it. The image and symbol branches close it before the file is reopened by
                // name, while the geometry branch keeps it open until LoadGeometry has finished.
                using (Stream loadFile =  DocManagerBase.GetReadOnlyFileStream(fileName))
                {
                    SerializationEventArgs e = new SerializationEventArgs(formatter, loadFile, fileName, SaveType.Open, true, false);
                    if (e.GetExtensionType() == FileExtensionType.Image)
                    {
                        loadFile.Close();
                        using (BitmapObject OrigBitmap = ImageTools.GetBitmapObject(fileName))
                        {
                            if (OrigBitmap != null && preview != null)
                            {
                                // The thumbnail is 60% of the preview size and is offset by 20% on
                                // each axis, which centres it; a 100x80 preview gets a 60x48
                                // thumbnail at (20,16).
                                BitmapObject previewBmp = ImageTools.GetBitmapObject(OrigBitmap.GetThumbnailImage(preview.Width * 6 / 10, preview.Height * 6 / 10));
                                int hOffset = (preview.Size.Width * 2 / 10);
                                int vOffset = (preview.Size.Height * 2 / 10);
                                using (GraphicsObject gOrig = Platform.GetGraphics(preview, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.SingleBitmapImageThumbNail)))
                                {
                                    DrawingToolsEx.DrawImage(gOrig, previewBmp, new Rectangle(hOffset,vOffset,previewBmp.Width,previewBmp.Height));
                                }
                                previewBmp.Dispose();
                            }
                            if (OrigBitmap != null) OrigBitmap.Dispose();
                        }
                    }
                    else if (e.GetExtensionType() == FileExtensionType.Symbol)
                    {
                        // Resets the shared MCD and clears every layer, so the symbol preview
                        // starts from empty layers.
                        File_MCD.MCD mergemcd = this.CreateResetManagerObjects(e, PgmSet);
                        loadFile.Close();
                        SymbolBase _newsymbol = null;
                        if (LayerMng.OpenSymbolFile(e.FileName, ref _newsymbol))
                        {
                            LayerMng.UnSelectAll();
                        }
                        // Called whether or not OpenSymbolFile succeeded; it draws whatever symbol
                        // that call left in _newsymbol, which is null if it set none.
                        LayerMng.CreatePreviewBitmap(drawArea, factorShrink, _newsymbol, preview);
                    }
                    else if (e.GetExtensionType() == FileExtensionType.Valronia || e.GetExtensionType() == FileExtensionType.DXF)
                    {
                        File_MCD.MCD mergemcd = this.CreateResetManagerObjects(e, PgmSet);
                        if (LoadGeometry(drawArea, MCDMng, LayerMng, e, mergemcd))
                        {
                            // The bitmap style renders through the layer manager at factorShrink;
                            // otherwise the extents are refreshed and the whole view is rendered
                            // into preview together with the file header.
                            if (previewBitmapStyle)
                            {
                                LayerMng.CreatePreviewBitmap(drawArea, factorShrink, null, preview);
                            }
                            else
                            {
                                LayerMng.UpdateExtents(false, true);
                                LayerMng.GetViewAsBitmap(drawArea.DcmMng, ref preview, mergemcd.MChead, true, true, true);
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                        loadFile.Close();
                    }
                    else
                    {
                        loadFile.Close();
                        using (GraphicsObject gImage = Platform.GetGraphics(preview, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.SingleBitmapImageThumbNail)))
                        {
                            // Any other extension type is shown as its lower-cased extension text.
                            DrawingToolsEx.DrawText(gImage, e.GetExtensionLowered(), preview.Size.Width, (preview.Size.Height * 10) / 8);
                        }
                    }
                }
            }
            return ret;
        }
        //=====================================================
        public ArrayList GetGeometryAsSymbol(DrawAreaControl drawArea, string fileName, int unit, bool centreNow, ref double widthMM)
        {
            ArrayList ret = null;
            using (Stream loadFile = DocManagerBase.GetReadOnlyFileStream(fileName))
            {
                // Waits for any running drawing or build to finish, then takes the draw area's
                // drawing lock before loading into the shared managers.
                AppManager.WaitIfDrawingOrBuildLocked();
                drawArea.DrawingLock();

                IFormatter formatter = new BinaryFormatter();
                SerializationEventArgs e = new SerializationEventArgs(formatter, loadFile, fileName, SaveType.Open, true, false);
                if (e.GetExtensionType() == FileExtensionType.Valronia || e.GetExtensionType() == FileExtensionType.DXF)
                {
                    File_MCD.MCD mergemcd = this.CreateResetManagerObjects(e, PgmSet);
                    if (this.LoadGeometry(drawArea, MCDMng, LayerMng, e, mergemcd))
                    {

                        LayerMng.UpdateExtents(false, false);
                        if (centreNow)
                        {
                            MCDMng.MoveAllPoints(MCDMng.GetMcd().MChead.GetExtentsCentrePointAdjustment());
                            LayerMng.UpdateExtents(false, false);
                        }
                        widthMM = MCDMng.JobExtents.Width();
                        using (FileManagerBase Fm = new FileManagerBase(drawArea.GetApp().PgmSet, drawArea.DocMng))
                        {
                            ret = Fm.GetSymbolGeometry(MCDMng, 0, false, unit, "");
                        }
                    }
                    loadFile.Close();
                }
            }
            return ret;
        }
        #region Files Section
        //=====================================================
        //		Reading Files Base Functions				
        //=====================================================
        private bool LoadGeometry(DrawAreaControl drawArea, MCDManager MCDMng, LayerManager LayerMng, SerializationEventArgs e, File_MCD.MCD mergemcd)
        {
            string fileName = e.FileName;
            int loop = 0;
            bool isDXF = ((int)e.GetExtensionType() == (int)FileExtensionType.DXF);
            e.ErrorCode = isDXF ? mergemcd.GetDXFHead() : mergemcd.ReadMcdHead();
            if (!mergemcd.FileError(e))
            {
                // A point count warning sets e.Error; for MCD files this skips reading points and
                // symbols, while the DXF path reads on regardless.
                e.Error = mergemcd.StopOnFileWarning("Points", (int)mergemcd.filesizepoints, false);
                if (isDXF)
                {
                    using (DXFConverter dxfConvert = new DXFConverter(drawArea, DXFConverter.ConverterType.ColourIndexReverse))
                    {
                        mergemcd.GetEntityLayers();
                        int loop2 = 0;
                        // Layers are read by increasing index until GetImportFileLayer returns
                        // non-zero; each one is added under the name the converter gives its DXF
                        // colour.
                        e.ErrorCode = mergemcd.GetImportFileLayer(loop2++);
                        while (e.ErrorCode == 0)
                        {
                            mergemcd.AddDXFLayer(dxfConvert.GetColourName(mergemcd.layer.colour));
                            e.ErrorCode = mergemcd.GetImportFileLayer(loop2++);
                        }
                        dxfConvert.Dispose();
                    }
                    using (DXFConverter dxfConvert = new DXFConverter(drawArea, DXFConverter.ConverterType.TextStyleReverse))
                    {
                        // Fresh point lists are created before import. Each layer's "POINT"
                        // entities are then read, and any non-empty text font name is mapped,
                        // upper-cased, through the text style converter.
                        mergemcd.NewPointLists();
                        foreach (File_MCD.MClayer mcd_layer in mergemcd.MClayerlist.Values)
                        {
                            mergemcd.GetImportEntities(mcd_layer, "POINT");
                            foreach (File_MCD.MCtext textItem in mcd_layer.texts)
                            {
                                if (!String.IsNullOrEmpty(textItem.font))
                                {
                                    textItem.font = dxfConvert.GetName(textItem.font.ToUpper());
                                }
                            }
                        }
                    }
                    // With DXFCodeIsLayer on, each point's code is replaced by its layer name.
                    if (this.App.PgmSet.GetGeneralSettings.DXFCodeIsLayer)
                    {
                        mergemcd.SetPointCodesToLayerName();
                    }
                }
                else
                {
                    if (!e.Error)
                    {
                        mergemcd.ReadAllPoints(e);
                    }
                    else
                    {
                        // loop becomes -1 after a points warning or a file error; that skips
                        // symbol reading and keeps e.Error from being cleared below.
                        loop = -1;
                    }
                    if (loop == 0)
                    {
                        e.ErrorCode = mergemcd.ReadAllSymbols();
                    }
                    // Runs whether or not symbols were read.
                    mergemcd.ResetAllPointSymbols();
                    if (!mergemcd.FileError(e))
                    {
                        mergemcd.ReadLayerAndLayerData(e);
                    }
                    else
                    {
                        loop = -1;
                    }
                    // Difference between sea.pos and mem.Position; only when it is zero and no
                    // step was skipped is e.Error cleared, e.g. 5120 and 5120 give 0.
                    long offset = mergemcd.sea.pos - mergemcd.mem.Position;
                    if (loop == 0 && offset == 0L)
                    {
                        e.Error = false;
                    }
                }
                // Copies whatever was read into LayerMng, including after partial reads.
                CopyMcdToLayers(MCDMng, LayerMng, fileName, false);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reuses the MCD object already held by MCDMng when its undo/redo mode matches e,
        /// resetting it and reopening it on the new file; otherwise it builds a new object. Either
        /// way that object becomes MCDMng's current one, the layer manager is relinked, and every
        /// layer is cleared, so content from the earlier file is gone.
        /// </summary>
        private File_MCD.MCD CreateResetManagerObjects(SerializationEventArgs e, CurrentSettings set)
        {
            File_MCD.MCD ret = MCDMng.GetMcd();
            if (ret != null)
            {
                if(ret.IsUndoRedo != e.IsUndoRedo)
                {
                    ret = null;
                }
            }
            if (ret == null)
            {
                ret = new File_MCD.MCD(e, PgmSet, true);
            }
            else
            {
                ret.Reset();
                ret.Open(e);
            }
            MCDMng.SetMCD(ret);
            LayerMng.SetMCDMng(MCDMng);
            LayerMng.ClearAll();
            return ret;
        }
        /// <summary>
        /// Merges each MCD layer into LayerMng, reusing a layer of the same name (its attributes
        /// overwritten) or creating a new one. Entities are added in the order lines, arcs, images
        /// and text, then points, and each layer is sorted at the end. One predefPairs dictionary
        /// is shared by all layers in the call.
        /// </summary>
        private void CopyMcdToLayers(MCDManager MCDMng, LayerManager LayerMng, string fileName, bool UpdateNow)
        {
            File_MCD.MCD mcd = MCDMng.GetMcd();
            Dictionary<long,Annotation.LinkedPair>	predefPairs = new Dictionary<long,Annotation.LinkedPair>(128);
            foreach (File_MCD.MClayer mcd_layer in mcd.MClayerlist.Values)
            {
                Layer newLayer = LayerMng.GetLayerByName(mcd_layer.name);
                if (newLayer == null)
                {
                    newLayer = LayerMng.CreateLayer(mcd_layer);
                }
                else
                {
                    newLayer.CopyAttributes(mcd_layer);
                }
                foreach (File_MCD.MCline linei in mcd_layer.lines)
                {
                    newLayer.AddEntityToEnd(LayerMng.CreateLine(linei, mcd_layer.system), mcd_layer.ltype);
                }
                foreach (File_MCD.MCarc arc in mcd_layer.arcs)
                {
                    newLayer.AddEntityToEnd(LayerMng.CreateArc(arc), mcd_layer.ltype);
                }
                LayerMng.AddImagesAndText(mcd_layer, newLayer, fileName, predefPairs, UpdateNow, null, null);
                foreach (File_MCD.MCpoint ptv in mcd_layer.points)
                {
                    Entity point = LayerMng.CreatePoint(ptv.ID, ptv.ptno, newLayer.IsVisible);
                    // Points on annotation layers are unlocked before they are added.
                    if (newLayer.LayerAnnotation)
                    {
                        point.Locked = false;
                    }
                    newLayer.AddEntityToEnd(point);
                }
                newLayer.SortEntities();
            }
        }
        #endregion Files Section
    }
}
