/*
 * Builds file-browser previews and converts job or DXF files into symbol geometry, using one
 * LayerManager and one MCDManager that are reused for every file. Those managers must be attached
 * through SetNewFileManagers or SetFileManagers before CreatePreview or GetGeometryAsSymbol runs.
 * SetPreview chooses the calling menu, image library, blank preview image and shrink factor, and
 * these stay in effect for the later calls. CreatePreview branches on the parent entry "...", a
 * folder or the file's extension type. For job and DXF files, CreateResetManagerObjects empties
 * the shared managers, LoadGeometry reads the file, and CopyMcdToLayers turns what was read into
 * layer entities.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using Base;
using Base.Drawing;
using Base.Images;
using CommonSettings;
using CommonSettings.Annotation;
using CommonSettings.Files;
using DrawTools.App;
using File_MCD;

namespace DrawTools
{
    public class FileOpenManager : IDisposable
    {
        private DrawTools.App.AppManager App = null;
        CurrentSettings PgmSet = null;
        LayerManager LayerMng = null;
        MCDManager MCDMng = null;
        bool IsDGS = false;
        string parent = "";
        string[] folderfiles = null;
        /// <summary>
        /// Library key passed to App.Images.Items: "" selects the default library and "dgs" is used
        /// when SetPreview is given isDGS true.
        /// </summary>
        string imageLibraryKey = "";
        /// <summary>
        /// Key of the blank preview image. SetPreviewBlank resets it on every SetPreview call and
        /// switches it to the "-Tool" variant for the DGS tool menus.
        /// </summary>
        string filePreviewBlank = "FileStorage.File-Preview";
        /// <summary>
        /// Scale passed to CreatePreviewBitmap. It is 1.0 after the one-argument SetPreview and 0.5
        /// after the two-argument one, and Menu.152 or Menu.154 raises either to 0.6.
        /// </summary>
        double factorShrink;

        public FileOpenManager(DrawTools.App.AppManager AppIn)
        {
            App = AppIn;
            PgmSet = AppIn.PgmSet;
            LayerMng = null;
            MCDMng = null;
        }

        public void Dispose()
        {
            // The managers are disposed here first, because Clear only drops its references
            // through ClearFileManagers(false).
            ClearFileManagers(true);
            Clear();
        }

        public void Clear()
        {
            App = null;
            PgmSet = null;
            // Does not dispose the managers, so managers handed in through SetFileManagers stay
            // usable by their owner.
            ClearFileManagers(false);
        }

        /// <summary>
        /// The dispose flag decides ownership: true disposes both managers, false only forgets
        /// them. The fields are nulled in both cases.
        /// </summary>
        public void ClearFileManagers(bool dispose)
        {
            if (dispose)
            {
                if (LayerMng != null) LayerMng.Dispose();
                if (MCDMng != null) MCDMng.Dispose();
            }
            LayerMng = null;
            MCDMng = null;
        }

        public void SetNewFileManagers(DrawAreaControl drawArea)
        {
            // Both managers are created on the same drawArea, and this instance owns them until
            // ClearFileManagers(true) or Dispose.
            SetFileManagers(new LayerManager(drawArea, App), new MCDManager(drawArea));
            LayerMng.PreviewFilesOnly = true;
        }

        public void SetFileManagers(LayerManager lay, MCDManager mcdMng)
        {
            LayerMng = lay;
            MCDMng = mcdMng;
            // Binds the layer manager to the MCD manager so layer drawing uses that manager's MCD.
            // lay must be non-null.
            LayerMng.SetMCDMng(MCDMng);
        }

        public void SetPreview(string parentFunction)
        {
            parent = parentFunction;
            IsDGS = false;
            imageLibraryKey = "";
            factorShrink = 1.0;
            SetPreviewBlank();
        }

        public void SetPreview(string parentFunction, bool isDGS)
        {
            parent = parentFunction;
            IsDGS = isDGS;
            imageLibraryKey = isDGS ? "dgs" : "";
            // Example: SetPreview("Menu.152", true) sets the key to "dgs" and the shrink to 0.5,
            // and then SetPreviewBlank raises the shrink to 0.6 and picks
            // "FileStorage.File-Preview-Tool".
            factorShrink = 0.5;
            SetPreviewBlank();
        }

        /// <summary>Setting for whether the default image used for the preview bitmap is
        /// standard (0.5 displayed scale) or enlarged (0.6 displayed scale).</summary>
        public void SetPreviewBlank()
        {
            filePreviewBlank = "FileStorage.File-Preview";
            // Menu.150 and any unlisted parent keep the default blank image and the shrink factor
            // chosen by SetPreview.
            if (parent == "Menu.150")
            {
                // Open Job File
            }
            else if (parent == "Menu.152")
            {
                // DGS > Load Geometry Menu
                filePreviewBlank = "FileStorage.File-Preview-Tool";
                factorShrink = 0.6; 
            }
            else if (parent == "Menu.154")
            {
                // DGS > Open Symbol Menu
                filePreviewBlank = "FileStorage.File-Preview-Tool";
                factorShrink = 0.6; 
            }
        }

        /// <summary>Loads the empty preview image for this session.</summary>
        public BitmapObject GetEmptyPreviewBitmap()
        {
            // Depends on imageLibraryKey and filePreviewBlank from the last SetPreview, and needs
            // App, so it must be called before Clear.
            return App.Images.Items(imageLibraryKey).GetFullCloneImageObject(filePreviewBlank);
        }

        /// <summary>Get a list of all existing files (and paths) from the specified list.</summary>
        public string[] LoadFolderFiles(ArrayList files)
        {
            // Keeps only paths that exist at call time, in their original order. The result is
            // also stored in folderfiles, and empty input gives an empty array.
            ArrayList list = new ArrayList();
            foreach (string file in files)
            {
                if (File.Exists(file)) list.Add(file);
            }
            folderfiles = new string[list.Count];
            int i = 0;
            foreach (string file in list)
            {
                folderfiles[i] = file;
                i++;
            }
            return folderfiles;
        }

        public string[] LoadFolderFiles(string folder, bool allFiles, ref string errorMessage, bool subfolder)
        {
            try
            {
                // The DGS tool file types apply only to Menu.152 and Menu.154. Every other parent
                // reads the normal types, or the normal types plus backups when allFiles is true.
                string[] filesRead = CommonSettings.CSconstants.FileTypesDGSTools;
                if (parent != "Menu.152" && parent != "Menu.154")
                {
                    if (!allFiles) filesRead = CommonSettings.CSconstants.FileTypesRead;
                    else filesRead = CommonSettings.CSconstants.FileTypesReadPlusBackup;
                }
                folderfiles = Utility.GetMatchingFilesAndFolders(folder, filesRead, ref errorMessage, true, subfolder);
            }
            catch
            {
                // On any exception this returns null rather than an empty array, and folderfiles
                // keeps its previous value.
                return null;
            }
            return folderfiles;
        }

        /// <summary>Draws a preview (similar to a jpeg thumbnail) of the specified file or folder into the preview bitmap.
        /// Returns false if the file geometry could not be loaded.</summary>
        /// <param name="drawArea">Drawing area control.</param>
        /// <param name="fileName">Full path of the file or folder to preview.</param>
        /// <param name="preview">Bitmap to draw the preview into.</param>
        public bool CreatePreview(DrawAreaControl drawArea, string fileName, BitmapObject preview)
        {
            return CreatePreview(drawArea, fileName, preview, false);
        }

        public bool CreatePreview(DrawAreaControl drawArea, string fileName, BitmapObject preview, bool previewBitmapStyle)
        {
            bool success = true;
            IFormatter outputFormatter = new BinaryFormatter();
            // The "..." entry stands for the parent folder and is matched case-insensitively. Like
            // the folder and unknown-type cases, it only draws a text label.
            if (string.Compare(fileName, "...", StringComparison.OrdinalIgnoreCase) == 0)
            {
                using (GraphicsObject graph = Platform.GetGraphics(preview, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.FileManagerBase)))
                {
                    graph.DrawText("[up]", preview.Size.Width, (preview.Size.Height * 10) / 8);
                }                
            }
            else if (Directory.Exists(fileName))
            {
                using (GraphicsObject graph = Platform.GetGraphics(preview, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.FileManagerBase)))
                {
                    graph.DrawText("[...]", preview.Size.Width, (preview.Size.Height * 10) / 8);
                }
            }
            else
            {
                // The stream is opened for every file so SerializationEventArgs can work out the
                // extension type. Each branch closes it when that branch no longer needs it.
                using (Stream resourceFileStream = DocManagerBase.GetReadOnlyFileStream(fileName))
                {
                    SerializationEventArgs e = new SerializationEventArgs(outputFormatter,
                        resourceFileStream, fileName, CommonSettings.Files.SaveType.NativeFormat, true, false);
                    if (e.GetExtensionType() == FileExtensionType.RasterImageFile)
                    {
                        // Closed before the raster branch reopens the file by name through
                        // ImageTools.
                        resourceFileStream.Close();
                        using (BitmapObject rasterBitmap = ImageTools.GetBitmapObject(fileName))
                        {
                            if (rasterBitmap != null && preview != null)
                            {
                                // The thumbnail is 60% of the preview and is placed at 20%
                                // offsets, which centres it. Example: a 200x150 preview gets a
                                // 120x90 thumbnail at (40,30), leaving 40 and 30 pixel margins on
                                // each side.
                                BitmapObject rastThumb = ImageTools.GetBitmapObject(
                                    rasterBitmap.GetThumbnailImage(preview.Width * 6 / 10, preview.Height * 6 / 10));
                                int x = preview.Size.Width * 2 / 10;
                                int y = preview.Size.Height * 2 / 10;
                                using (GraphicsObject graph = Platform.GetGraphics(preview, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.FileManagerBase)))
                                {
                                    graph.DrawImage(rastThumb, new Rectangle(x, y, rastThumb.Width, rastThumb.Height));
                                }
                            }
                        }
                    }
                    else if (e.GetExtensionType() == FileExtensionType.MCDFile)
                    {
                        // The shared managers are reset first and the stream is closed, because
                        // OpenSymbolFile reads the file by name. The preview is drawn even when
                        // opening fails, and the symbol may then be null.
                        CreateResetManagerObjects(e, PgmSet);
                        resourceFileStream.Close();
                        CommonSettings.SymbolBase symbol = null;
                        if (LayerMng.OpenSymbolFile(e.FileName, ref symbol))
                        {
                            LayerMng.UnSelectAll();
                        }
                        LayerMng.CreatePreviewBitmap(drawArea, factorShrink, symbol, preview);
                    }
                    else if (e.GetExtensionType() == FileExtensionType.JobFile || e.GetExtensionType() == FileExtensionType.DXFDrawingFile)
                    {
                        // For job and DXF files the stream stays open during LoadGeometry, because
                        // mergemcd was opened on it through e.
                        MCD mergemcd = CreateResetManagerObjects(e, PgmSet);
                        if (LoadGeometry(drawArea, MCDMng, LayerMng, e, mergemcd))
                        {
                            // previewBitmapStyle picks between a scaled preview drawn with
                            // factorShrink and a capture of the whole view after the extents are
                            // recalculated.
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
                            // This is the only path that returns false: the file header could not
                            // be read.
                            success = false;
                        }
                        resourceFileStream.Close();
                    }
                    else
                    {
                        resourceFileStream.Close();
                        using (GraphicsObject graph = Platform.GetGraphics(preview, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.FileManagerBase)))
                        {
                            // Any other file type is labelled with its lowercase extension.
                            graph.DrawText(e.GetExtensionLowered(), preview.Size.Width, (preview.Size.Height * 10) / 8);
                        }                        
                    }
                }
            }
            return success;
        }

        /// <summary>Turns a job file or DXF file into a symbol which can later be saved for reuse or adjust. The symbol is returned
        /// in an Array List.</summary>
        public ArrayList GetGeometryAsSymbol(DrawAreaControl drawArea, string fileName, int unit, bool centreNow, ref double widthMM)
        {
            // Stays null when the file is not a job or DXF file or when its header fails to load.
            ArrayList symbolList = null;
            using (Stream resourceFileStream = DocManagerBase.GetReadOnlyFileStream(fileName))
            {
                // Waits for any drawing or build lock to clear, then locks the draw area before
                // the shared managers are reset and refilled.
                AppManager.WaitIfDrawingOrBuildLocked(); drawArea.DrawingLock();
                SerializationEventArgs e = new SerializationEventArgs(new BinaryFormatter(),
                    resourceFileStream, fileName, CommonSettings.Files.SaveType.NativeFormat, true, false);
                if (e.GetExtensionType() == FileExtensionType.JobFile || e.GetExtensionType() == FileExtensionType.DXFDrawingFile)
                {
                    MCD mergemcd = CreateResetManagerObjects(e, PgmSet);
                    if (LoadGeometry(drawArea, MCDMng, LayerMng, e, mergemcd))
                    {
                        LayerMng.UpdateExtents(false, false);
                        if (centreNow)
                        {
                            // Moves every point by the extents-centre adjustment. The extents are
                            // then recomputed so that JobExtents describes the moved geometry.
                            MCDMng.MoveAllPoints(MCDMng.GetMcd().MChead.GetExtentsCentrePointAdjustment());
                            LayerMng.UpdateExtents(false, false);
                        }
                        // A move does not change the width, so widthMM is the same whether or not
                        // the geometry was centred.
                        widthMM = MCDMng.JobExtents.Width();
                        using (FileManagerBase fileW = new FileManagerBase(drawArea.GetApp().PgmSet, drawArea.DocMng))
                        {
                            symbolList = fileW.GetSymbolGeometry(MCDMng, 0, false, unit, "");
                        }
                    }
                    resourceFileStream.Close();
                }
            }
            return symbolList;
        }

        /// <summary>Loads the Job File or DXF file geometry into the draw area.</summary>
        /// <param name="drawArea">Drawing area control.</param>
        private bool LoadGeometry(DrawAreaControl drawArea, MCDManager MCDMng, LayerManager LayerMng, SerializationEventArgs e, MCD mergemcd)
        {
            // The name is captured before reading and passed to CopyMcdToLayers for image and text
            // entities.
            string saveFileName = e.FileName;
            int fileErrorCode = 0;
            bool dxf = (e.GetExtensionType() == FileExtensionType.DXFDrawingFile);
            // DXF and native files have different header readers. Their error code goes into e and
            // is checked by FileError.
            e.ErrorCode = (dxf) ? mergemcd.GetDXFHead() : mergemcd.ReadMcdHead();
            if (!mergemcd.FileError(e))
            {
                // The points-size warning result is stored in e.Error. In the native branch, a
                // true value skips ReadAllPoints and marks the load as failed.
                e.Error = mergemcd.StopOnFileWarning("Points", (int)mergemcd.filesizepoints, false);
                if (dxf)
                {
                    using (DXFConverter dxfConvert = new DXFConverter(drawArea, DXFConverter.ConverterType.ColourIndexReverse))
                    {
                        mergemcd.GetEntityLayers(); // returns string[]
                        int j = 0;
                        // Layers are read by index, starting at 0 and incrementing after each
                        // call, until the first nonzero error code. For example, three layers give
                        // calls 0, 1 and 2 that succeed, and the fourth call ends the loop.
                        e.ErrorCode = mergemcd.GetImportFileLayer(j++);
                        while (e.ErrorCode == 0)
                        {
                            mergemcd.AddDXFLayer(dxfConvert.GetColourName(mergemcd.layer.colour));
                            e.ErrorCode = mergemcd.GetImportFileLayer(j++);
                        }
                        dxfConvert.Dispose();
                    }
                    using (DXFConverter dxfConvert = new DXFConverter(drawArea, DXFConverter.ConverterType.TextStyleReverse))
                    {
                        mergemcd.NewPointLists();
                        // Each layer imports its POINT entities. Non-empty text fonts are then
                        // mapped in uppercase through the text-style converter, and empty fonts
                        // are left unchanged.
                        foreach (MClayer layr in mergemcd.MClayerlist.Values)
                        {
                            mergemcd.GetImportEntities(layr, "POINT");
                            foreach (MCtext mcText in layr.texts)
                            {
                                if (!string.IsNullOrEmpty(mcText.font))
                                {
                                    mcText.font = dxfConvert.GetName(mcText.font.ToUpper());
                                }
                            }
                        }
                    }
                    if (App.PgmSet.GetGeneralSettings.DXFCodeIsLayer)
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
                        fileErrorCode = -1;
                    }
                    // Symbols are read only when the points did not fail. Point symbols are reset
                    // in every case.
                    if (fileErrorCode == 0) e.ErrorCode = mergemcd.ReadAllSymbols();
                    mergemcd.ResetAllPointSymbols();
                    if (!mergemcd.FileError(e))
                    {
                        mergemcd.ReadLayerAndLayerData(e);
                    }
                    else
                    {
                        fileErrorCode = -1;
                    }
                    // The read counts as complete only when the read position equals the memory
                    // stream position. In that case, and with no earlier failure, the error flag
                    // is cleared.
                    double memRestPos = mergemcd.sea.pos - mergemcd.mem.Position;
                    if (fileErrorCode == 0 && memRestPos == 0)
                    {
                        e.Error = false; // Sets error ON by default; so after a successful load, the error has to be set false again.
                    }
                }
                // Layers are filled once the header is valid, even if later reads flagged an
                // error, so the return value reflects only the header check.
                CopyMcdToLayers(MCDMng, LayerMng, saveFileName, false);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>Creates new manager objects for a certain file session, if the job files are already assigned
        /// then the records are reset for a new file read. The Layer Manager is also reset to remove all entities.
        /// The MCD Manager is reset and new objects are binded to MCD.</summary>
        private MCD CreateResetManagerObjects(SerializationEventArgs e, CurrentSettings set)
        {
            MCD mergemcd = MCDMng.GetMcd();
            // An existing MCD is reused only when its undo/redo mode matches e. Otherwise a new
            // one is built from e.
            if (mergemcd != null && mergemcd.IsUndoRedo != e.IsUndoRedo) mergemcd = null;
            if (mergemcd == null)
            {
                mergemcd = new MCD(e, PgmSet, true);
            }
            else
            {
                // Reset followed by Open rebinds the reused MCD to the new file stream.
                mergemcd.Reset();
                mergemcd.Open(e);
            }
            MCDMng.SetMCD(mergemcd);
            // Reset all layer manager information, because new MChead will have to be set.
            LayerMng.SetMCDMng(MCDMng);
            LayerMng.ClearAll();
            return mergemcd;
        }

        /// <summary>Copies all points from the MCD to the Layer Manager ready for drawing and processing.</summary>
        /// <param name="fileName">Name of the file being loaded.</param>
        private void CopyMcdToLayers(MCDManager MCDMng, LayerManager LayerMng, string fileName, bool UpdateNow)
        {
            MCD mergemcd = MCDMng.GetMcd();
            // One dictionary is shared by all layers and passed to AddImagesAndText.
            Dictionary<long, LinkedPair> drawingList = new Dictionary<long, LinkedPair>(128);
            foreach (MClayer layrNew in mergemcd.MClayerlist.Values)
            {
                // Layers are matched by name: a name that already exists gets copied attributes
                // and further entities, so same-named layers merge.
                Layer l1 = LayerMng.GetLayerByName(layrNew.name);
                if (l1 == null)
                {
                    l1 = LayerMng.CreateLayer(layrNew);
                }
                else
                {
                    l1.CopyAttributes(layrNew);
                }
                foreach (MCline lin in layrNew.lines)
                {
                    // Within a layer, entities are added as lines, arcs, images and text, then
                    // points, and SortEntities reorders them afterwards.
                    l1.AddEntityToEnd(LayerMng.CreateLine(lin, layrNew.system), layrNew.ltype);
                }
                foreach (MCarc arc in layrNew.arcs)
                {
                    l1.AddEntityToEnd(LayerMng.CreateArc(arc), layrNew.ltype);
                }
                LayerMng.AddImagesAndText(layrNew, l1, fileName, drawingList, UpdateNow, null, null);
                foreach (MCpoint pt in layrNew.points)
                {
                    Entity newPoint = LayerMng.CreatePoint(pt.ID, pt.ptno, l1.IsVisible);
                    // Points on annotation layers are unlocked, while other points keep the lock
                    // state set by CreatePoint.
                    if (l1.LayerAnnotation) newPoint.Locked = false;
                    l1.AddEntityToEnd(newPoint);
                }
                l1.SortEntities();
            }
        }
    }
}
