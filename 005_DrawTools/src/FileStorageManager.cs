/*
 * Shows the entries of up to six configured folders as a paged list of console menu rows, with
 * folder buttons, page up and down buttons, optional preview images and right-click file actions
 * (copy, rename, move, delete, edit). ToggleFolder fills the sorted FolderFiles list from the
 * overridable GetFolderFiles and GetFileEntryTitle. LoadCurrentPage then copies one page of titles
 * into DynamicText, keyed by each entry's absolute list index. The console pulls those titles
 * through SetConsoleXMLText and asks SetControlPositionOrVisible and IsImageControlVisible which
 * rows to show. ToggleEvent turns a clicked row id back into a FolderFiles entry, and then enters
 * a subfolder, opens a PDF, closes with the chosen path, or hands the path to a pending file
 * command. The current folder index, page and subfolder chain are kept in the FileFolderManager
 * and read back from it on every refresh.
 */
using JaltaRa;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Base;
using Base.Drawing;
using Base.Images;
using CommonSettings;
using ControlBase;
using ResourcesBase;

namespace DrawTools
{
    public class FileStorageManager:TaskManagerBase
    {
        /// <summary>
        /// Unscaled position of the folder highlight control; the constructor multiplies the scaled
        /// copies by the console scale.
        /// </summary>
        private const double highliteStartEast = 50;
        private const double highliteStartNorth = 34;
        /// <summary>
        /// Vertical step between folder buttons, used to move the highlight down one button per
        /// folder index.
        /// </summary>
        private const double highliteOffset = 144; //36*4

        /// <summary>
        /// Set whenever the row controls must be blanked; GetArrayData("Context.Clear.All")
        /// consumes it once and resets it.
        /// </summary>
        protected bool clearAll;
        /// <summary>
        /// Set through SetData("FolderPath"); File.Move.02 moves into this folder when no existing
        /// target folder is held in ContextMenuAction02.
        /// </summary>
        private string CurrentFolderPath = "c:";
        /// <summary>
        /// Toggled by File.Show.All and reported by GetData as "1" or "0"; while it is true,
        /// deleting a file leaves its backups in place.
        /// </summary>
        protected bool showAll;

        /// <summary>
        /// Maps the 1-based folder button number (the last digit of ids .161 to .166) to the folder
        /// name returned by folderMng.GetFolders.
        /// </summary>
        private Dictionary<int, string> folders = new Dictionary<int, string>(8);
        protected FileFolderManager folderMng;
        /// <summary>
        /// Running index into DynamicText per console text key; only key 335 is registered, and
        /// SetConsoleXMLText with any other key throws KeyNotFoundException.
        /// </summary>
        private Dictionary<int, int> DynamicIndexs = new Dictionary<int, int>(8);
        /// <summary>
        /// Titles of the current page only, keyed by absolute index in FolderFiles; its Count is
        /// the number of rows that are shown.
        /// </summary>
        private Dictionary<int, string> DynamicText = new Dictionary<int, string>(24);
        /// <summary>
        /// All listed entries of the current folder, sorted by path, including the "..." parent
        /// entry inside subfolders; only the keys are read, and every value is true.
        /// </summary>
        private SortedList<string, bool> FolderFiles = new SortedList<string, bool>(64);

        /// <summary>
        /// Path set through SetData("OpenJobFullPath") and returned by GetData; SetFullFilePath
        /// keeps it in step when that entry is renamed, moved or deleted.
        /// </summary>
        private string CurrentTargetFileToolOrLayer = "";
        protected string CurrentToolOrSymbolFileFullPath = "";
        /// <summary>
        /// Two-slot context for multi-step commands: slot 01 holds the source path, slot 02 the
        /// typed new name (File.Rename.02) or the target folder (File.Move.02).
        /// </summary>
        protected string ContextMenuAction01 = "";
        protected string ContextMenuAction02 = "";

        /// <summary>
        /// Visibility of the page up (.152) and page down (.153) buttons, recomputed by each
        /// LoadCurrentPage.
        /// </summary>
        private bool showUp = true;
        private bool showDown = true;
        /// <summary>
        /// Compared with the last folder index before the highlight is moved; folder indexes start
        /// at 1, so the initial -1 always differs.
        /// </summary>
        private int _saveIndex = -1;

        /// <summary>
        /// When true, previews are drawn onto the pressed image of a row as well as onto its normal
        /// image.
        /// </summary>
        protected bool DrawDownImagePreview = true;
        /// <summary>
        /// When true, previews go to separate controls starting at LinesFilePreviewStartKey instead
        /// of onto the row controls.
        /// </summary>
        protected bool DrawSeperateImagePreview = false;

        /// <summary>
        /// Folder button number last opened; file actions reload this folder, and Next.Folder
        /// starts its search after it.
        /// </summary>
        protected int lastpagekey;
        protected int lastfolderkey;

        /// <summary>
        /// Replaced by the constructor argument. With 12 lines, the rows are ids .171 to .182 and
        /// the previews .131 to .142.
        /// </summary>
        protected int LinesPerPage = 12;
        protected int LinesStartKey = 171;
        protected int LinesFilePreviewStartKey = 131;

        private PointD startHighlite = new PointD(highliteStartEast, highliteStartNorth);
        private double HighliteOffset = highliteOffset;

        /// <summary>
        /// Opening a folder here is needed before the first console draw, because the row texts and
        /// visibilities come from FolderFiles and DynamicText.
        /// </summary>
        public FileStorageManager(string currentSetName, DrawControlManager dcm, FileFolderManager ffMng, string fileName, int lines) :
            base(currentSetName, dcm, DgsTaskType.FileTask)
        {
            LinesPerPage = lines;
            CurrentToolOrSymbolFileFullPath = fileName;
            imageMng = new ImageList();
            CurrentViewType = DgsViewType.SettingsView;
            ParentMenu = currentSetName;
            folderMng = ffMng;
            // The set name is pushed as the first menu event.
            AddEvent(currentSetName, null);
            // Listing starts at the top of a folder, never inside a subfolder left over from
            // earlier.
            folderMng.ClearSubfolders();
            string[] paths = folderMng.GetFolders();

            // Numbering starts at 1 so the number matches the final digit of the folder button ids
            // .161 to .166.
            int ix = 1;
            foreach(string folder in paths)
                folders.Add(ix++, folder);

            // When no folder has been used yet, folder 1 is opened first; the next call then opens
            // whatever folder index and page folderMng reports.
            if(string.IsNullOrEmpty(folderMng.GetLastFolder()))
                LastCommand = ToggleFolder(1, 0, dcm.PgmSet);
            LastCommand = ToggleFolder(folderMng.GetLastFolderIndex(), folderMng.GetLastPage(), dcm.PgmSet);
            // Key 335 is the console text key whose running index walks through the page titles.
            DynamicIndexs.Add(335, 0);

            // The highlight values are scaled only after the folder is loaded; they are not read
            // until SetControlPositionOrVisible runs.
            startHighlite.X *= dcm.ConsoleScale.X;
            startHighlite.Y *= dcm.ConsoleScale.Y;
            HighliteOffset   *= dcm.ConsoleScale.Y;
        }

        /// <summary>
        /// These ids are not treated as row clicks; ToggleEvent passes them to ProcessFileCommand
        /// with no path, so most of them wait for a file to be chosen.
        /// </summary>
        protected virtual bool IsRightClickCommand(string id)
        {
            return id == "File.Rename" || id == "File.Rename.02" || id == "File.Rename.03" ||
                   id == "File.Copy" || id == "File.Move" || id == "File.Move.02" || 
                   id == "File.Show.All" || id == "File.Edit.Tool" || id == "File.New.Tool" || id == "File.Delete";
        }
        /// <summary>
        /// Returns true when the task is closing or a folder button was pressed. In the second
        /// case, every other folder button id ParentMenu.16n for n from 1 to folders.Count is
        /// deselected, so only the pressed one stays selected.
        /// </summary>
        public override bool SetChangeOfCommandOrClose(ToolManager toolmng, string command)
        {
            if (CloseNow) return true;
            if(IsFolderCommand(command))
            {
                for (int ix = 1; ix <= folders.Count; ix++)
                {
                    string testKey = ParentMenu + ".16" + ix.ToString();
                    if (command != testKey)
                        toolmng.ClearSelectedToolKey(testKey);
                }
                LastCommand = command;
                return true;
            }
            return false;
        }
        public override void SetDynamicImagesAndTextStart()
        {
            // Start of the page in absolute indexes, e.g. page 2 with 12 lines gives 24, the first
            // DynamicText key that LoadCurrentPage stored for that page.
            DynamicIndexs[335] = folderMng.GetLastPage() * LinesPerPage;
        }

        public override string SetConsoleXMLText(int key)
        {
            // Returns the title for the current running index and then advances it, so successive
            // calls for key 335 fill the rows of the page in order.
            string xmlString = GetDynamicConsoleXMLText(DynamicIndexs[key]);
            DynamicIndexs[key]++;
            return xmlString;
        }
        public virtual string GetDynamicConsoleXMLText(int index)
        {
            // Indexes outside the current page give an empty string.
            string empty = "";
            if (DynamicText.ContainsKey(index))
                empty = DynamicText[index];
            return empty;
        }

        public override void DrawLineItemSymbol(BitmapObject controlImage, BitmapObject preview, string key)
        {
            if (controlImage != null && preview != null)
            {
                // Extra symbols are drawn first, then the preview at the top-left corner scaled by
                // ConsoleScale; nothing is drawn when either image is null.
                using(GraphicsObject g = Platform.GetGraphics(controlImage, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.ConsoleToolbarBg)))
                {
                    DrawAdditionalSymbols(g, key);
                    DrawingToolsEx.DrawImage(g, preview, 0, 0, (int)(preview.Width * ConsoleScale.X), (int)(preview.Height * ConsoleScale.Y));
                }
            }
        }
        public override void SetControlPositionOrVisible(char variant, DrawImage control, string key)
        {
            // Menu.150.168 is the folder highlight. For folder 3 it is placed at startHighlite.Y +
            // 2 * HighliteOffset, unscaled 34 + 288 = 322.
            if (key == "Menu.150.168")
            {
                int folderIdx = folderMng.GetLastFolderIndex();
                if (folderIdx != _saveIndex)
                {
                    control.InsertEast = startHighlite.X;
                    control.InsertNorth = startHighlite.Y + HighliteOffset * (folderIdx - 1);
                }
            }
            else if (IsFileCommand(key) || (DrawSeperateImagePreview && IsGraphicsControl(key)))
            {
                // Row ids and preview ids both map to a 1-based count (171 and 131 give 1).
                int fileOnPageCount = (DrawSeperateImagePreview && IsGraphicsControl(key)) ? GetGraphicsIndex(key) + 1 : GetFilesOnPageCount(key);
                GetTheFilePath(fileOnPageCount);
                // A row shows only while the page has at least that many titles, e.g. with 5
                // titles row .176 (count 6) is hidden.
                control.Visible = DynamicText.Count >= fileOnPageCount;
                if (control.Visible)
                {
                    string normalIndex = ParentMenu + ".1";
                    string pressedIndex = ParentMenu + ".2";

                    // Stored under ParentMenu.1 and ParentMenu.2, one pair for the whole menu: a
                    // row without a preview image gets the stored images back, and a row with one
                    // stores the control's images before the first preview is drawn on it.
                    if (!imageMng.ContainsKey(key))
                    {
                        if(IsBitmapSaved(normalIndex))
                            control.SetImageInList(0, GetBitmapSaved(normalIndex));
                    
                        if (DrawDownImagePreview && IsBitmapSaved(pressedIndex))
                            control.SetImageInList(1, GetBitmapSaved(pressedIndex));
                    }
                    else
                    {
                        BitmapObject theBitmap = imageMng.GetImageObject(key);
                        if(!IsBitmapSaved(normalIndex))
                            SetBitmapSaved(normalIndex, control.TheImage);
                        DrawLineItemSymbol(control.TheImage, theBitmap, key);
                        if (DrawDownImagePreview)
                        {
                            if (!IsBitmapSaved(pressedIndex))
                                SetBitmapSaved(pressedIndex, control.TheImagePressed);
                            DrawLineItemSymbol(control.TheImagePressed, theBitmap, key);
                        }
                    }
                }
            }
        }
        public override bool IsImageControlVisible(string key, bool visible)
        {
            // Row and preview controls follow the number of titles on the page, the page buttons
            // follow showUp and showDown, and any other control keeps the visibility passed in.
            if (IsFileCommand(key))
                return DynamicText.Count >= GetFilesOnPageCount(key);
            else if (IsGraphicsControl(key))
                return DynamicText.Count >= GetGraphicsIndex(key) + 1;
            else if(key == "Menu.150.152")
                return showUp;
            else if(key == "Menu.150.153")
                return showDown;
            return visible;
        }
        public override bool ResetDisplay()
        {
            if (DisplayEvents.Count > 0)
            {
                // Only one display event is taken per call, and only a folder command is acted on;
                // it reopens that folder at page 0 without console messages and without leaving
                // the subfolder.
                string command = DisplayEvents.Pop();
                if (IsFolderCommand(command))
                {
                    int folderIndex = GetFolderIndex(command);
                    LastCommand = ToggleFolder(folderIndex, 0, null);
                    return true;
                }
            }
            return false;
        }
        public override bool ToggleEvent(string controlId)
        {
            // "Serial" events are ignored; this method always returns false.
            if (controlId != "Serial")
            {
                if (IsRightClickCommand(controlId))
                {
                    controlId = CheckForNewNextCommand(controlId, null, null);
                    ProcessFileCommand(controlId, null);
                }
                else if (IsFolderCommand(controlId))
                    DisplayNewFolder(true, GetFolderIndex(controlId));
                else if (IsFileCommand(controlId) || IsFileCommandPreview(controlId))
                {
                    // Turns the id into a 1-based row number, e.g. .175 gives 5 and preview .135
                    // also gives 5.
                    int filesOnPage = GetFilesOnPageCount(controlId);
                    if (IsFileCommandPreview(controlId))
                        filesOnPage = GetFilesOnPageCountFromPreview(controlId);

                    if (DynamicText.Count >= filesOnPage)
                    {
                        // DynamicText keys are absolute indexes, so row n picks keys[n-1]; e.g.
                        // page 1 with 12 lines holds keys 12 to 23, and row 3 reads
                        // FolderFiles.Keys[14].
                        int[] keys = new int[DynamicText.Keys.Count];
                        DynamicText.Keys.CopyTo(keys, 0);
                        string fullFilePath = FolderFiles.Keys[keys[filesOnPage - 1]];
                        // With no command pending, the int overload of ProcessFileCommand may take
                        // the selection first; if it returns false, the parent entry, a directory,
                        // a PDF or a plain file is handled below in that order.
                        if (IsCommandStackEmpty)
                        {
                            if(!ProcessFileCommand(fullFilePath, filesOnPage))
                            {
                                string justName = Path.GetFileName(fullFilePath);
                                string extension = Path.GetExtension(fullFilePath);
                                // "..." is the parent entry that ToggleFolder adds inside
                                // subfolders; stepping up reloads the same folder at page 0.
                                if(string.Compare(justName, "...", StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    folderMng.RemoveSubfolder();
                                    DisplayNewFolder(false, lastfolderkey);
                                }
                                else if(Directory.Exists(fullFilePath))
                                {
                                    // Entering a directory appends it to the subfolder chain and
                                    // reloads the same folder button at page 0.
                                    folderMng.AddSubfolder(justName);
                                    DisplayNewFolder(false, lastfolderkey);
                                }
                                else if (string.Compare(extension, ".pdf", StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    string url = "file://" + fullFilePath;
                                    // The list stays on the same folder after the document is
                                    // opened.
                                    URLManager.OpenUrl(this, url.Replace(' ', '\u2000'));
                                    DisplayNewFolder(false, lastfolderkey);
                                }
                                else
                                {
                                    // Any other file ends the task with its path, and the return
                                    // command names .154.B under the parent menu.
                                    SetCloseNow(fullFilePath);
                                    ReturnCommand = ParentMenu + ".154.B";
                                }
                            }
                        }
                        else
                        {
                            // With a command pending, the clicked entry becomes its target:
                            // CheckForNewNextCommand stores the path in the context and may take
                            // the pending command to run.
                            ProcessFileCommand(CheckForNewNextCommand("FileSelected", fullFilePath, DynamicText[keys[filesOnPage - 1]]), fullFilePath);
                            SetData("ClearToolBar", true);
                        }
                    }
                }
                else if (controlId == "Menu.800.811")
                    clearAll = true;
                else if (controlId == "Menu.150.152")
                    LoadCurrentPage(folderMng.GetLastPage()-1);
                else if (controlId == "Menu.150.153")
                    LoadCurrentPage(folderMng.GetLastPage()+1);
                else if (controlId == "Menu.150.282")
                    SetCloseNow(CurrentTargetFileToolOrLayer);
                else if (controlId == "File.Delete.2")
                    ProcessFileCommand("File.Delete.2", folderMng.GetFileNameFullPath());
                else if (controlId == "CancelFunction" || controlId == "Menu.900.995")
                {
                    // Cancel drops all pending commands and blanks the rows.
                    clearAll = true;
                    ClearCommands();
                }
            }
            return false;
        }
        /// <summary>
        /// Always starts at page 0; clearSubFolders true returns to the top of the folder, false
        /// keeps the current subfolder chain.
        /// </summary>
        protected void DisplayNewFolder(bool clearSubFolders, int index)
        {
            if (clearSubFolders)
                folderMng.ClearSubfolders();
            clearAll = true;
            folderMng.SetLastPage(0);
            LastCommand = ToggleFolder(index, folderMng.GetLastPage(), null);
            SetData("NewFolder", true);
        }
        /// <summary>
        /// Menu.150 passes the path as "FilePath" data, other menus store it in folderMng, and
        /// Menu.152 and Menu.154 also pass it as data and mark a tool as chosen. File.New.Tool
        /// calls this with an empty path.
        /// </summary>
        protected void SetCloseNow(string fullFilePath)
        {
            if (ParentMenu == "Menu.150")
                SetData("FilePath", fullFilePath);
            else
                folderMng.SetLastFilePath(fullFilePath);

            if (ParentMenu == "Menu.152" || ParentMenu == "Menu.154")
            {
                SetData("FilePath", fullFilePath);
                folderMng.IsToolChosen = true;
            }
            CloseNow = true;
        }

        public override ConsoleMenuEvent AddEvent(string controlId, PointD currentPoint)
        {
            // Only the id is used; each call pushes a new event with count 1 and makes it the
            // current event.
            CurrentEvent = new ConsoleMenuEvent(controlId, 1);
            MenuEvents.Push(CurrentEvent);
            return CurrentEvent;
        }
        public override string GetData(string key)
        {
            if (key == "OpenJobFullPath")
                return CurrentTargetFileToolOrLayer;
            // E.g. ParentMenu "Menu.150" with folder 2 open gives "Menu.150.162".
            if (key == "LastFolderImageKey")
                return ParentMenu + ".16" + folderMng.GetLastFolderIndex().ToString();
            if (key == "ContextAction01")
                return ContextMenuAction01;
            if (key == "ContextAction02")
                return ContextMenuAction02;
            if (key == "File.Show.All")
                return showAll ? "1" : "0";
            if (key == "DrawSeperateImagePreview")
                return DrawSeperateImagePreview ? "1" : "0";
            // The six-character prefix is removed, and a preview id maps to the entry at that
            // 0-based position on the page, e.g. .133 gives position 2.
            if (key.StartsWith("Alias:"))
            {
                string command = key.Substring(6);
                if (DrawSeperateImagePreview && IsGraphicsControl(command))
                    return GetTheFilePath(GetGraphicsIndex(command));
                else
                    return null;
            }
            // Returns the row or preview id showing the given path on the current page, or null
            // when it is not on the page.
            if (key.StartsWith("File.Preview.Key."))
                return GetTheFilePreviewKey(key.Substring(17));
            return base.GetData(key);
        }

        public override ArrayList GetArrayData(string key)
        {
            // Selection.Clear.All always returns the list and leaves clearAll as it is;
            // Context.Clear.All returns it only while clearAll is set and resets the flag.
            if(key == "Context.Clear.All" || key == "Selection.Clear.All")
            {
                if(clearAll || key == "Selection.Clear.All")
                {
                    if(key != "Selection.Clear.All")
                        clearAll = false;
                    
                    ArrayList voidList = new ArrayList();
                    // LinesPerPage + 1 ids are built, and the last index wraps to 0, e.g. with 12
                    // lines ids .171 to .182 followed by .171 again.
                    for(int ix = 0; ix <= LinesPerPage; ix++)
                        voidList.Add(GetFilePositionKey(ix));
                    return voidList;
                }
            }
            return base.GetArrayData(key);
        }
        protected string GetFilePositionKey(int ix)
        {
            return GetFilePositionKey(ix, false);
        }
        protected string GetFilePositionKey(int ix, bool absolute)
        {
            if (!absolute)
            {
                while (ix >= LinesPerPage)
                    ix -= LinesPerPage;
            }
            return ParentMenu + "." + (LinesStartKey + ix).ToString();
        }
        protected string GetFilePreviewPositionKey(int ix)
        {
            return GetFilePreviewPositionKey(ix, false);
        }
        protected string GetFilePreviewPositionKey(int ix, bool absolute)
        {
            if (!absolute)
            {
                // Same wrap as for row ids, based on the preview start key, e.g. 14 gives ".133"
                // with 12 lines.
                while (ix >= LinesPerPage)
                    ix -= LinesPerPage;
            }
            return ParentMenu + "." + (LinesFilePreviewStartKey + ix).ToString();
        }
        public override void SetData(string func, string data)
        {
            if (func == "FolderPath")
                CurrentFolderPath = data;
            else if (func == "OpenJobFullPath")
                CurrentTargetFileToolOrLayer = data;
            else if (func == "CurrentTextEntry")
                ContextMenuAction02 = data;
            else if (func == "Reset.Right.Click")
                ClearCommands();
            else
                base.SetData(func, data);
        }
        public void PostCommand(string command)
        {
            if (command == "Next.Folder")
            {
                clearAll = true;
                folderMng.SetLastPage(0);
                string newFolder = "";
                // Searches from the folder after the current one and wraps from 6 to 1. A folder
                // id falls through IsImageControlVisible and gets back the true passed in (it is
                // neither a row nor, with 12 lines, a preview id), so folder 6 is followed by 1.
                for (int folderIndex = lastfolderkey + 1; ; folderIndex++)
                {
                    if (folderIndex > 6)
                        folderIndex = 1;
                    newFolder = ParentMenu + ".16" + folderIndex.ToString();
                    if (IsImageControlVisible(newFolder, true))
                        break;
                }
                AddPostCommands(new string[] { newFolder });
            }
            else if(command == "Refresh.Folder")
            {
                clearAll = true;
                int folderIndex = lastfolderkey;
                // Reposts the current folder button so the folder is listed again.
                AddPostCommands(new string[] { ParentMenu + ".16" + folderIndex.ToString() });
            }
        }
        public void SetContextAction(string[] commands)
        {
            // Null clears both slots, and a single command clears slot 02.
            if (commands == null)
                ContextMenuAction01 = ContextMenuAction02 = null;
            else
            {
                ContextMenuAction01 = commands[0];
                if (commands.Length > 1)
                    ContextMenuAction02 = commands[1];
                else
                    ContextMenuAction02 = null;
            }
        }

        /// <summary>
        /// Lets a derived class consume a plain selection; returning false lets ToggleEvent's
        /// default handling run.
        /// </summary>
        protected virtual bool ProcessFileCommand(string fullFilePath, int index)
        {
            return false;
        }
        protected virtual string CheckForNewNextCommand(string NextCommand, string fullFilePath, string ItemText)
        {
            if (NextCommand == "FileSelected")
            {
                // A directory chosen while File.Move.02 is next becomes the move target in slot
                // 02, and the source stays in slot 01; any other choice becomes the only context
                // entry.
                if (Directory.Exists(fullFilePath) && GetNextCommand(true) == "File.Move.02")
                    SetContextAction(new string[] { ContextMenuAction01, fullFilePath });
                else
                    SetContextAction(new string[] { fullFilePath });
                // Only when exactly one command is stacked is it taken as the command to run;
                // otherwise "FileSelected" is returned and matches no case of the command switch.
                if (nextCommandStack.Count == 1)
                    NextCommand = GetNextCommand();
            }
            return NextCommand;
        }
        /// <summary>
        /// Called after a copy with the new path.
        /// </summary>
        protected virtual void ProcessFileCommandFinal(string NextCommand, string fullFilePath)
        {
        }
        /// <summary>
        /// Most commands run in two steps: without a path the command is queued with an empty
        /// second entry to wait for a selection, and with a path it is carried out. The returned
        /// string is always empty.
        /// </summary>
        protected virtual string ProcessFileCommand(string NextCommand, string fullFilePath)
        {
            string rString = "";
            switch (NextCommand)
            {
                case "File.Show.All":
                    showAll = !showAll;
                    // Reloads the current folder at page 0 with the new flag.
                    ToggleFolder(lastfolderkey, 0, null);
                    break;
                case "File.Edit.Tool":
                    // Without a file, a route and a lock are registered for Menu.152 and the
                    // command waits for a selection; with one, the path is stored and
                    // File.Edit.Tool.2 is posted.
                    if (string.IsNullOrEmpty(fullFilePath))
                    {
                        App.Routing.Add("Menu.152.154.B", "Menu.154");
                        App.Routing.Lock("Menu.152");
                        AddPostCommands(new string[] { "File.Edit.Tool", "" });
                    }
                    else
                    {
                        folderMng.SetLastFilePath(fullFilePath);
                        AddPostCommands(new string[] { "File.Edit.Tool.2" });
                    }
                    break;
                case "File.New.Tool":
                    SetCloseNow("");
                    break;
                case "File.Copy":
                    if (string.IsNullOrEmpty(fullFilePath))
                        AddPostCommands(new string[] { "File.Copy", "" });
                    else
                    {
                        ClearCommands();
                        // The copy gets the "_Copy" suffix and a version from Utility; it is added
                        // to the list and the current page is reloaded.
                        string newName = Utility.CopyExistingFileWithSuffixAndVersion(fullFilePath, "_Copy");
                        ProcessFileCommandFinal(NextCommand, newName);
                        FolderFiles.Add(newName, true);
                        LoadCurrentPage();
                        clearAll = true;
                        SetData("ReDrawAll", true);
                    }
                    break;
                case "File.Rename":
                    if (string.IsNullOrEmpty(fullFilePath))
                        AddPostCommands(new string[] { "File.Rename", "" });
                    else
                    {
                        // Opens the keyboard; slot 02 holds "File.Rename.02" until
                        // SetData("CurrentTextEntry") replaces it with the typed name.
                        AddPostCommands(new string[] { "DGS.Keyboard.100" });
                        SetContextAction(new string[] { fullFilePath, "File.Rename.02"});
                    }
                    break;
                case "File.Rename.02":
                case "File.Rename.03":
                {
                    string newName;
                    ClearCommands();
                    // File.Rename.03 renames nothing and only refreshes the page and clears the
                    // context.
                    if (NextCommand == "File.Rename.02")
                    {
                        newName = Utility.RenameExistingFile(ContextMenuAction01, ContextMenuAction02);
                        // The open job path, the list and a RenameManager task are all updated to
                        // the new name.
                        SetFullFilePath(ContextMenuAction01, newName);
                        if(FolderFiles.ContainsKey(ContextMenuAction01))
                            FolderFiles.Remove(ContextMenuAction01);
                        FolderFiles.Add(newName, true);
                        EntityRenameManager = new RenameManager(App.PgmSet);
                        EntityRenameManager.AddTask(ContextMenuAction01, newName, "Rename.Job", ParentMenu);
                    }
                    SetData("ReDrawAll", true);
                    LoadCurrentPage();
                    clearAll = true;
                    SetContextAction(null);
                    break;
                }
                case "File.Move":
                    if (string.IsNullOrEmpty(fullFilePath))
                        AddPostCommands(new string[] { "File.Move", "" });
                    else
                    {
                        AddPostCommands(new string[] { "File.Move.02", "" });
                        SetContextAction(new string[] { fullFilePath });
                    }
                    break;
                case "File.Move.02":
                {
                    bool isFile = true;
                    ClearCommands();
                    string extension = Path.GetExtension(ContextMenuAction01);
                    string justName = Path.GetFileNameWithoutExtension(ContextMenuAction01);
                    // E.g. moving C:\a\x.job into C:\b gives C:\b\x.job; while that exists, the
                    // name becomes x1.job, then x2.job and so on.
                    string newName = CurrentFolderPath + Path.DirectorySeparatorChar + justName + extension;
                    if (!string.IsNullOrEmpty(ContextMenuAction02) && Directory.Exists(ContextMenuAction02))
                    {
                        // After a move into a chosen folder the entry is not added back to this
                        // list; only a move to CurrentFolderPath adds the new path.
                        isFile = false;
                        newName = ContextMenuAction02 + Path.DirectorySeparatorChar + justName + extension;
                    }

                    // A target equal to the source moves nothing; only the context is cleared.
                    if (newName != ContextMenuAction01)
                    {
                        if (Directory.Exists(ContextMenuAction01))
                        {
                            int copyNumber = 1;
                            while (Directory.Exists(newName))
                                newName = Path.GetDirectoryName(newName) + Path.DirectorySeparatorChar + justName + copyNumber++ + extension;
                            SetFullFilePath(ContextMenuAction01, newName);
                            Directory.Move(ContextMenuAction01, newName);
                        }
                        else
                        {
                            int copyNumber = 1;
                            while (File.Exists(newName))
                                newName = Path.GetDirectoryName(newName) + Path.DirectorySeparatorChar + justName + copyNumber++ + extension;
                            SetFullFilePath(ContextMenuAction01, newName);
                            // Files are copied and then deleted; only under Menu.150 is a
                            // RenameManager task added for the moved file.
                            File.Copy(ContextMenuAction01, newName);
                            File.Delete(ContextMenuAction01);
                            if (ParentMenu == "Menu.150")
                            {
                                EntityRenameManager = new RenameManager(App.PgmSet);
                                EntityRenameManager.AddTask(ContextMenuAction01, newName, "Rename.Job", ParentMenu);
                            }
                        }
                        if (FolderFiles.ContainsKey(ContextMenuAction01))
                            FolderFiles.Remove(ContextMenuAction01);
                        if (isFile)
                            FolderFiles.Add(newName, true);
                        LoadCurrentPage();
                        SetData("ReDrawAll", true);
                    }
                    clearAll = true;
                    SetContextAction(null);
                    break;
                }
                case "File.Delete":
                case "File.Delete.2":
                    if (string.IsNullOrEmpty(fullFilePath))
                    {
                        // File.Delete.2 with no path does nothing.
                        if(NextCommand == "File.Delete")
                            AddPostCommands(new string[] { NextCommand, "" });
                    }
                    else
                    {
                        SetCommandStack(NextCommand);
                        // Directories are deleted with their contents; the open job path is
                        // cleared when it is the deleted entry.
                        if (Directory.Exists(fullFilePath))
                        {
                            SetFullFilePath(fullFilePath, null);
                            Directory.Delete(fullFilePath, true);
                            if(FolderFiles.ContainsKey(fullFilePath))
                                FolderFiles.Remove(fullFilePath);
                        }
                        else if (File.Exists(fullFilePath))
                        {
                            SetFullFilePath(fullFilePath, null);
                            File.Delete(fullFilePath);
                            if(FolderFiles.ContainsKey(fullFilePath))
                                FolderFiles.Remove(fullFilePath);
                            if (!showAll)
                                Utility.DeleteBackups(fullFilePath);
                        }

                        // When the page is left empty it steps back one page, e.g. deleting the
                        // only entry on page 2 loads page 1.
                        if (LoadCurrentPage() < 1)
                            LoadCurrentPage(folderMng.GetLastPage() - 1);
                        clearAll = true;
                        SetData("ReDrawAll", true);
                    }
                    break;
            }
            return rString;
        }

        private string GetTheFilePath(int index)
        {
            string fullFilePath = "";
            // Turns a 0-based position on the page into an absolute index, e.g. page 1 with 12
            // lines and position 3 gives Keys[15]; positions past the end give "".
            int startkey = folderMng.GetLastPage() * LinesPerPage;
            if(FolderFiles.Keys.Count > index + startkey)
                fullFilePath = FolderFiles.Keys[index + startkey];
            return fullFilePath;
        }

        private string GetTheFilePreviewKey(string pathOnly)
        {
            int startIndex = folderMng.GetLastPage() * LinesPerPage;
            int lastIndex  = startIndex + LinesPerPage - 1;

            int index = 0;
            int onPage = 0;
            bool found = false;
            // Only the current page is scanned, and paths match case-insensitively; onPage counts
            // the page entries before the match, e.g. a match at absolute 14 on page 1 gives
            // ".173", or ".133" for separate previews.
            foreach (string filePath in FolderFiles.Keys)
            {
                if (index >= startIndex)
                {
                    if (index > lastIndex)
                        break;
                    if(string.Compare(filePath, pathOnly, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        found = true;
                        break;
                    }
                    onPage++;
                }
                index++;
            }
            if (found && index < FolderFiles.Keys.Count)
            {
                if(DrawSeperateImagePreview)
                    return GetFilePreviewPositionKey(onPage).ToString();
                return GetFilePositionKey(onPage).ToString();
            }
            return null;
        }

        protected bool IsFileCommand(string id)
        {
            int onPageCount = GetFilesOnPageCount(id);
            // Valid row ids run from LinesStartKey to LinesStartKey + LinesPerPage - 1, i.e. .171
            // to .182 with 12 lines.
            return onPageCount >= 1 && onPageCount <= LinesPerPage;
        }
        protected bool IsFileCommandPreview(string id)
        {
            int onPageCount = GetFilesOnPageCountFromPreview(id);
            return onPageCount >= 1 && onPageCount <= LinesPerPage;
        }
        protected bool IsFolderCommand(string id)
        {
            int thisId = Utility.GetConsoleId(id);
            // Folder buttons are the console ids 161 to 166 that Utility.GetConsoleId extracts.
            return thisId > 0 && thisId >= 161 && thisId <= 166;
        }
        protected bool IsGraphicsControl(string id)
        {
            int thisId = Utility.GetConsoleId(id);
            // The range includes its upper end, so 12 lines accept the 13 ids 131 to 143.
            return thisId > 0 && thisId >= LinesFilePreviewStartKey && thisId <= LinesFilePreviewStartKey + LinesPerPage;
        }
        private int GetFolderIndex(string id)
        {
            if (!string.IsNullOrEmpty(id) && id.Length > 1)
            {
                // Only the last character counts: "Menu.150.164" gives 4, and a non-digit or an id
                // of length 1 or less gives 1.
                string last = id.Substring(id.Length - 1, 1);
                int intLast = 0;
                if (int.TryParse(last, out intLast))
                    return intLast;
            }
            return 1;
        }
        protected int GetFilesOnPageCount(string id)
        {
            int thisId = Utility.GetConsoleId(id);
            // .171 gives 1; an id for which GetConsoleId returns 0 or less gives -1.
            return thisId > 0 ? thisId - (LinesStartKey - 1) : -1;
        }
        protected int GetFilesOnPageCountFromPreview(string id)
        {
            int thisId = Utility.GetConsoleId(id);
            // .131 gives 1, the same 1-based count as the row ids.
            return thisId > 0 ? thisId - LinesFilePreviewStartKey + 1 : -1;
        }
        protected int GetGraphicsIndex(string id)
        {
            int thisId = Utility.GetConsoleId(id);
            // 0-based: .131 gives 0.
            return thisId > 0 ? thisId - LinesFilePreviewStartKey : -1;
        }

        protected int LoadCurrentPage()
        {
            return LoadCurrentPage(folderMng.GetLastPage());
        }
        protected int LoadCurrentPage(int page)
        {
            SetData("Show.Large.Preview", false);
            App.PgmSet.SetViewSetting("View.Grid", false);
            int fileCount = 0;
            int pageCount = 0;
            int foundCount = FolderFiles.Keys.Count;
            if (page > -1)
            {
                // Steps back while the page starts past the last entry, e.g. 30 entries, 12 lines
                // and page 3 give page 2. A count that is an exact multiple keeps the page that
                // starts at the end, empty: 24 entries leave page 2 with no rows, which is why
                // deleting steps back when fewer than one row loads.
                while (page * LinesPerPage > foundCount)
                    page--;
                pageCount = page;
            }
            int startIndex = page * LinesPerPage;
            int lastIndex = startIndex + LinesPerPage;
            DynamicText.Clear();
            showUp = page > 0;
            int testIndex = 0;
            foreach(string filePath in FolderFiles.Keys)
            {
                // Entries before the page start are skipped; from there each entry with a
                // non-empty title takes the next absolute index, and entries with empty titles
                // take no slot.
                if(testIndex >= startIndex || DynamicText.Count > 0)
                {
                    string itemText = GetFileEntryTitle(startIndex, filePath);
                    if (!string.IsNullOrEmpty(itemText))
                    {
                        if (startIndex < lastIndex)
                        {
                            DynamicText.Add(startIndex, itemText);
                            fileCount++;
                        }
                        startIndex++;
                    }
                }
                else
                    testIndex++;
                // One titled entry beyond the page is read to find out whether more exist: with 12
                // lines, 13 entries set showDown and exactly 12 do not.
                if (startIndex > lastIndex)
                    break;
            }
            showDown = startIndex > lastIndex;
            // The clamped page is stored, so later reads of the last page match what is shown.
            folderMng.SetLastPage(pageCount);
            lastpagekey = pageCount;
            return fileCount;
        }
        protected string ToggleFolder(int id, int page, CurrentSettings set)
        {
            // An empty return means the folder change was refused and nothing was reloaded. The id
            // must be a key of folders.
            if (!ToggleFolderAllowed(id, page, set))
                return "";
            string errorMessage = "";
            lastfolderkey = id;
            lastpagekey   = page;
            folderMng.SetLastPage(page);

            string folderName = folders[id];
            // Folder 6 with no configured name is treated as "USB".
            if (id == 6 && string.IsNullOrEmpty(folderName))
                folderName = "USB";

            string folderPath = folderMng.SetLastFolderAndFolderPath(folderName);
            string subPath = folderMng.GetLastFolderPathAndSubfolder();

            // An empty folder name, or a folder path that does not exist, leaves the list empty;
            // console messages are written only when a settings object is passed.
            FolderFiles.Clear();
            if (!string.IsNullOrEmpty(folderName))
            {
                if (Directory.Exists(folderPath))
                {
                    SetData("folder.exists", true);
                    string[] paths = GetFolderFiles(subPath, id, page, ref errorMessage);
                    if (folderMng.IsSubfolder())
                        FolderFiles.Add("...", true);
                    if (paths != null)
                    {
                        foreach (string path in paths)
                        {
                            if (!string.IsNullOrEmpty(path))
                            {
                                // Entries whose title is empty are not listed at all.
                                string itemText = GetFileEntryTitle(0, path);
                                if (!string.IsNullOrEmpty(itemText))
                                    FolderFiles.Add(path, true);
                            }
                        }
                    }
                    else if (set != null)
                        set.ConsoleMng.WriteLineFormat("Empty-Folder", folderPath);
                }
                else if (set != null)
                {
                    SetData("folder.exists", false);
                    set.ConsoleMng.WriteLineFormat("Missing-Folder", folderPath);
                }
                else if(folderName == "USB")
                    SetData("folder.exists", false);
            }
            LoadCurrentPage(page);
            // Returns the folder button id, e.g. "Menu.150.163" for folder 3.
            return ParentMenu + ".16" + id.ToString();
        }

        protected virtual string[] GetFolderFiles(string path, int id, int page, ref string errorMessage)
        {
            // Without an override this gives one empty path, which ToggleFolder skips, so the list
            // holds at most the "..." entry.
            return new string[1] {""};
        }
        protected virtual string GetFileEntryTitle(int pos, string fullPath)
        {
            // An empty title hides the entry both when listing and when paging; ToggleFolder
            // passes position 0 and LoadCurrentPage the absolute index.
            return Path.GetFileNameWithoutExtension(fullPath);
        }
        private void SetFullFilePath(string matchingPath, string newPath)
        {
            // Matches case-insensitively; delete passes a null new path, which clears the open job
            // path.
            if(string.Compare(CurrentTargetFileToolOrLayer, matchingPath, StringComparison.OrdinalIgnoreCase) == 0)
                CurrentTargetFileToolOrLayer = newPath;
        }
    }
}
