/*
 * Builds preview bitmaps for drawing files, caches them in the application image store, and then
 * closes itself. ToolStart turns the func argument into a folder list. A path containing *.*
 * yields that folder's subfolders, or the folder itself when it has none; any other text is taken
 * as one folder. For each existing folder it loads the file list, creates or reuses a preview for
 * each file, and binds that preview to any DGS bitmap variable named for the file. View settings
 * are swapped for preview settings at the start and restored in finally, where the file managers
 * are also cleared, before ToolCancel ends the tool.
 */
using System;
using DrawTools;
using DrawTools.App;
using File_MCD;
using Base;
using CommonSettings;
using Base.Images;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ToolDGSFilePreview : ToolObject
    {
        public ToolDGSFilePreview(AppManager Appin, string data, int type)
            : base(Appin)
        {}

        public override void Initial()
        {
            // No input steps are set; all the work happens inside ToolStart, which ends by calling
            // ToolCancel.
            AutoClose = true;
            Steps = 0;
            base.Initial();
        }

        /// <summary>
        /// Set by the "subfolder" command and cleared by "null"; it is passed on to
        /// LoadFolderFiles.
        /// </summary>
        private bool _subFolderMode;
        private string _currentFolder = "";
        private string _currentMode = "";

        /// <summary>
        /// State commands are handled here and reported as handled. Commands starting with Menu.1
        /// are accepted without doing anything, and any other command goes to the base tool.
        /// </summary>
        public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
        {
            if (data == "subfolder")
            {
                _subFolderMode = true;
                return true;
            }
            if (data == "null")
            {
                _subFolderMode = false;
                return true;
            }
            if (data.StartsWith("Menu.1"))
                return true;
            if (data.StartsWith("mode"))
            {
                _currentMode = data;
                return true;
            }
            return base.ToggleSwitch(drawArea, data);
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            string returnString = "";

            // The current view settings are saved before switching to the preview-bitmap settings,
            // and the finally block restores them even if an exception is thrown.
            App.PgmSet.SaveViewSettings();
            App.PgmSet.GetViewSettings.Update(CommonSettings.CSconstants.ViewSettingsEdit.FilePreviewBitmap);
            try
            {
                bool subFolders = false, createFolders = true;
                var folderList = new System.Collections.ArrayList();
                if (func.Contains(@"*.*"))
                {
                    int pos = func.IndexOf(@"*.*");
                    _currentFolder = func.Substring(0, pos);
                    // The text before *.* is cut back to its directory, so C:\Drawings\*.* gives
                    // C:\Drawings\ and then C:\Drawings. The ?? operator keeps the text when
                    // GetDirectoryName returns null, as it does for a root.
                    _currentFolder = System.IO.Path.GetDirectoryName(_currentFolder) ?? _currentFolder;
                    if (System.IO.Directory.Exists(_currentFolder))
                    {
                        foreach (string subDirs in System.IO.Directory.GetDirectories(_currentFolder))
                        {
                            if (System.IO.Directory.Exists(subDirs))
                                folderList.Add(subDirs);
                        }
                        // subFolders is true whenever the folder exists, even when it had no
                        // subfolders and the folder itself is used.
                        subFolders = true;
                    }
                    if (folderList.Count == 0)
                    {
                        folderList.Add(_currentFolder);
                    }
                }
                else
                {
                    folderList.Add(func);
                }

                base.ToolStart(func, drawArea);
                // For a folder scan, a balloon is shown and DoEvents lets pending UI messages run
                // before the disk entries of the "drawingsfolder" image group are cleared.
                if (subFolders)
                {
                    drawArea.Owner.ShowBalloon("DGS.File.Preview.Build");
                    Platform.DoEvents(50);
                    this.App.Images.Items().ClearAllDiskEntries("drawingsfolder");
                }
                foreach (string currFolder in folderList)
                {
                    _currentFolder = currFolder;
                    if (!System.IO.Directory.Exists(_currentFolder))
                    {
                        // A missing folder is added to the balloon text unless its path contains
                        // "usb"; either way the loop moves on.
                        if (!_currentFolder.Contains("usb"))
                            returnString = returnString + "Folder: " + _currentFolder + " not found";
                        continue;
                    }
                    drawArea.FileOpenMng.SetPreview(drawArea.DgsMng.CurrentMenu, true);
                    string[] filesInFolder = drawArea.FileOpenMng.LoadFolderFiles(_currentFolder, drawArea.DgsMng.IsData("File.Show.All"), ref returnString, _subFolderMode);
                    int recordCount = 0;
                    if (filesInFolder == null)
                        continue;
                    // File managers are created only once, for the first folder that returns a
                    // file list; ClearFileManagers in finally clears them.
                    if (createFolders)
                    {
                        drawArea.FileOpenMng.SetNewFileManagers(drawArea);
                        createFolders = false;
                    }
                    foreach (string file in filesInFolder)
                    {
                        bool isBitmapValid = false;
                        var bitmapObject = (Base.Images.BitmapObject)null;
                        // Each preview is cached under the file path with ".10" appended.
                        string keyImage = file + ".10";
                        bool isNonFileImagePreview = drawArea.DgsMng.IsData("DrawSeperateImagePreview");
                        string bitmapVariable = drawArea.DgsMng.GetData("File.Preview.Key." + file);
                        // A preview is built only for a file that has a DGS bitmap variable, or
                        // during a folder scan; other files are skipped.
                        if (!string.IsNullOrEmpty(bitmapVariable) || subFolders)
                        {
                            if (!this.App.Images.Items().ContainsKey(keyImage))
                            {
                                // When the key is not in memory but the store already has a file
                                // for it, a null image is set so the key exists; the timestamp
                                // check below then decides whether it can be reused.
                                if (this.App.Images.Items().IsFileAvailable(keyImage))  // means we have an empty bitmap already present
                                {
                                    bitmapObject = null;
                                    this.App.Images.Items().SetImage(bitmapObject, keyImage, false);  // set so it won't process again
                                    recordCount = recordCount + 1;
                                }
                            }
                            // A cached image is reused only when its stored time matches the
                            // file's last write time and GetImageObject returns non-null.
                            if (this.App.Images.Items().ContainsKey(keyImage) && this.App.Images.Items().IsValidLastWriteTimeUtc(keyImage, System.IO.File.GetLastWriteTimeUtc(file)))
                            {
                                bitmapObject = this.App.Images.Items().GetImageObject(keyImage);
                                isBitmapValid = bitmapObject != null;
                            }
                            // If a preview fails for one file, the error is swallowed so the rest
                            // of the folder is still processed.
                            try
                            {
                                // Otherwise a fresh preview is rendered into an empty bitmap and
                                // stored only if rendering succeeded.
                                if (!isBitmapValid)
                                {
                                    recordCount = recordCount + 1;
                                    bitmapObject = drawArea.FileOpenMng.GetEmptyPreviewBitmap();
                                    isBitmapValid = drawArea.FileOpenMng.CreatePreview(drawArea, file, bitmapObject, true);
                                    if (isBitmapValid && bitmapObject != null)
                                    {
                                        this.App.Images.Items().SetImage(bitmapObject, keyImage, isNonFileImagePreview);
                                    }
                                }

                                // When separate image previews are on, the DGS variable is left
                                // untouched. Otherwise it gets the bitmap if that is drawable, or
                                // is cleared so that no stale preview stays bound.
                                if (!String.IsNullOrEmpty(bitmapVariable) && !isNonFileImagePreview)
                                {
                                    if (isBitmapValid && bitmapObject != null && bitmapObject.IsDrawable())
                                    {
                                        drawArea.DgsMng.SetBitmapData(bitmapVariable, bitmapObject);
                                    }
                                    else
                                    {
                                        drawArea.DgsMng.ClearBitmapData(bitmapVariable);
                                    }
                                }
                            }
                            catch
                            {
                                // do nothing since can't create the preview
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Errors outside the per-file handler go to the application handler, and the
                // finally block still runs.
                App.UnhandledException(err, "ToolDGSFilePreview");
            }
            finally
            {
                drawArea.FileOpenMng.ClearFileManagers(true);
                App.PgmSet.RestoreViewSettings();
                if (!string.IsNullOrEmpty(returnString))
                    drawArea.Owner.ShowBalloon(returnString);
            }

            // The tool ends itself once the work is done instead of waiting for user input.
            ToolCancel(drawArea);
        }
    }
}
