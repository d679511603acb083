/*
 * Shows the files of the configured folders as a paged list of console lines, and runs open, copy,
 * rename, move and delete on the chosen entry. ToggleFolder fills the sorted FolderFiles list for
 * one folder. LoadCurrentPage then copies one page of titles into DynamicText, keyed by absolute
 * list position, and the visibility, text and preview callbacks read that page back. ToggleEvent
 * dispatches console control ids: folder ids switch folders, line ids map back to a FolderFiles
 * entry, and right-click ids queue a follow-up command that finishes once a file is picked. The
 * two context-action slots hold the source and target of that command, and subclasses supply the
 * file list, titles and extra handling through the virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.Drawing;
using Base;
using Base.Drawing;
using Base.Images;
using CommonSettings;
using CommonPreferences;
using ResourcesBase;
using JaltaRa;

namespace DrawTools
{
    /// <summary>
    /// File-browser task for a console menu whose ParentMenu is its set name. It keeps the page
    /// position, the loaded folder listing and the pending right-click action as instance state
    /// shared by every callback.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FileStorageManager : TaskManagerBase
    {
        /// <summary>Manage files and folders</summary>
        protected FileFolderManager folderMng;
        /// <summary>Last page</summary>
        protected int lastpagekey;
        /// <summary>Last folder</summary>
        protected int lastfolderkey;
        /// <summary>Only clear all once</summary>
        protected bool clearAll;
        /// <summary>Only show all once</summary>
        protected bool showAll;
        /// <summary>This context menu action (01) executes an intermediate command</summary>
        protected string ContextMenuAction01 = "";
        /// <summary>This context menu action (02) executes another intermediate command</summary>
        protected string ContextMenuAction02 = "";
        /// <summary>draw preview pictures in a separate form/dialog</summary>
        protected bool DrawSeperateImagePreview;
        /// <summary>Only currently viewed is small preview is drawn</summary>
        protected bool DrawDownImagePreview = true;
        /// <summary>
        /// Destination folder for File.Move.02 when no subfolder was picked as target. It is set
        /// only through SetData("FolderPath").
        /// </summary>
        private string CurrentFolderPath = "c:";
        /// <summary>
        /// Path of the open job or tool. GetData("OpenJobFullPath") returns it, Menu.150.282 closes
        /// with it, and SetFullFilePath follows it through renames, moves and deletes.
        /// </summary>
        private string CurrentTargetFileToolOrLayer = "";
        /// <summary>
        /// Computed by LoadCurrentPage and returned as the visibility of the page-up control
        /// Menu.150.152 (showUp) and page-down control Menu.150.153 (showDown).
        /// </summary>
        private bool showUp = true;
        private bool showDown = true;
        /// <summary>
        /// Folder slot number (1-based, in GetFolders order) to folder name. ToggleFolder reads it
        /// with the dictionary indexer, so a slot id that is not a key throws KeyNotFoundException.
        /// </summary>
        private Dictionary<int, string> folders = new Dictionary<int, string>(8);
        /// <summary>
        /// Read cursor per console text key into DynamicText. The constructor adds only key 335, so
        /// SetConsoleXMLText works only for that key.
        /// </summary>
        private Dictionary<int, int> DynamicIndexs = new Dictionary<int, int>(8);
        /// <summary>Text lines data</summary>
        private Dictionary<int, string> DynamicText = new Dictionary<int, string>(24);
        /// <summary>Folder contents</summary>
        private SortedList<string, bool> FolderFiles = new SortedList<string, bool>(64);
        /// <summary>Save/Open .Tools or .Layers  full filename and  file path</summary>
        protected string CurrentToolOrSymbolFileFullPath = "";
        /// <summary>these are the lines per page</summary>
        protected int LinesPerPage = 12;

        /// <summary>
        /// Console id of the first file line, so file line n (1-based) has id 170 + n; with 12
        /// lines the ids run 171 to 182.
        /// </summary>
        protected int LinesStartKey = 171;
        /// <summary>
        /// Console id of the first preview image when previews are drawn separately; preview slot i
        /// (0-based) has id 131 + i.
        /// </summary>
        protected int LinesFilePreviewStartKey = 131;
        /// <summary>
        /// Top-left position of the folder highlight symbol for slot 1, before the constructor
        /// multiplies it by the console scale.
        /// </summary>
        private JaltaRa.PointD startHighlite = new JaltaRa.PointD(50, 34);
        /// <summary>
        /// Vertical distance between two folder rows for the highlight, also scaled by
        /// ConsoleScale.Y in the constructor.
        /// </summary>
        private double HighliteOffset = 144.0;

        /// <summary>index to the next preview picture</summary>
        private int _saveIndex = -1;



        // Methods

        public FileStorageManager(string currentSetName, DrawControlManager dcm, FileFolderManager ffMng, string fileName, int lines)
            : base(currentSetName, dcm, TaskManagerBase.DgsTaskType.FileTask)
        {
            // The page length drives all key arithmetic below; it must be above zero, or the
            // reduction loops in GetFilePositionKey never end.
            LinesPerPage = lines;
            CurrentToolOrSymbolFileFullPath = fileName;
            imageMng = new ImageList();
            CurrentViewType = DgsViewType.SettingsView;
            ParentMenu = currentSetName; // "Menu.150";
            folderMng = ffMng;
            // Pushes the opening menu event onto MenuEvents; the point argument is ignored by the
            // override below.
            this.AddEvent(currentSetName, null); // "Menu.150"

            // #############
            // Get records
            // #############
            folderMng.ClearSubfolders();
            string[] fo = folderMng.GetFolders();
            int nn = 1;
            foreach (string s in fo)
            {
                // Folder slots are numbered from 1 so slot n matches folder control id ParentMenu
                // + ".16" + n, for example 2 gives "Menu.150.162".
                folders.Add(nn++, s);
            }

            if (String.IsNullOrEmpty(folderMng.GetLastFolder()))
            {
                // With no remembered folder, slot 1 at page 0 is loaded first before the
                // remembered index and page are applied.
                this.LastCommand = this.ToggleFolder(1, 0, dcm.PgmSet);
            }

            this.LastCommand = this.ToggleFolder(folderMng.GetLastFolderIndex(), folderMng.GetLastPage(), dcm.PgmSet);

            // The text cursor for key 335 starts at 0; SetDynamicImagesAndTextStart later moves it
            // to the first index of the current page.
            this.DynamicIndexs.Add(335, 0);

            // Scaling once here lets SetControlPositionOrVisible use the values directly in
            // console coordinates.
            startHighlite.X = startHighlite.X * dcm.ConsoleScale.X;
            startHighlite.Y = startHighlite.Y * dcm.ConsoleScale.Y;
            this.HighliteOffset = this.HighliteOffset * dcm.ConsoleScale.Y;
        }
        /// <summary>
        /// Ids that start a file operation from the context menu; ToggleEvent sends them to
        /// ProcessFileCommand with no path so that they wait for a file to be picked.
        /// </summary>
        protected virtual bool IsRightClickCommand(string id)
        {
            return (id == "File.Rename" || id == "File.Rename.02" || id == "File.Rename.03" || id == "File.Copy"
                || id == "File.Move" || id == "File.Move.02" || id == "File.Show.All" || id == "File.Edit.Tool"
                || id == "File.New.Tool" || id == "File.Delete");
        }
        /// <summary>
        /// A pending close wins over everything. For a folder id, the selection marks of every
        /// other folder control are cleared so that only the tapped folder stays marked.
        /// </summary>
        public override bool SetChangeOfCommandOrClose(ToolManager toolmng, string command)
        {
            if (this.CloseNow)
                return true;

            if (IsFolderCommand(command))
            {
                for (int jj = 1; jj <= folders.Count; jj++)
                {
                    // Builds the folder control key for slot jj, for example ParentMenu "Menu.150"
                    // and jj 3 give "Menu.150.163".
                    string fold = ParentMenu + ".16" + jj.ToString();
                    if (command != fold)
                        // clear all selector symbols but the last selected
                        toolmng.ClearSelectedToolKey(fold);
                }

                this.LastCommand = command;

                return true;
            }

            return false;
        }
        public override void SetDynamicImagesAndTextStart()
        {
            // DynamicText keys are absolute list positions, so the cursor starts at page × lines;
            // on page 2 with 12 lines it starts at 24.
            this.DynamicIndexs[335] = folderMng.GetLastPage() * LinesPerPage;
        }
        public override string SetConsoleXMLText(int key)
        {
            string txt = GetDynamicConsoleXMLText(DynamicIndexs[key]);

            DynamicIndexs[key]++;
            return txt;
        }
        public virtual string GetDynamicConsoleXMLText(int index)
        {
            string txt = "";

            if (DynamicText.ContainsKey(index))
            {
                txt = DynamicText[index];
            }

            return txt;
        }

        /// <summary>
        /// Draws the extra symbols first and then the preview at the origin, scaled by
        /// ConsoleScale, so the image lies on top of them.
        /// </summary>
        public override void DrawLineItemSymbol(BitmapObject controlImage, BitmapObject preview, string key)
        {
            if (controlImage == null || preview == null)
                return;

            using (GraphicsObject g = Base.Platform.GetGraphics(controlImage,
                GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.SingleBitmapImageThumbNail)))
            {
                DrawAdditionalSymbols(g, key);
                // draw Image
                DrawingToolsEx.DrawImage(g, preview,
                    0, 0,
                    (int)(this.ConsoleScale.X * preview.Width),
                    (int)(this.ConsoleScale.Y * preview.Height));
            } // using
        }

        public override void SetControlPositionOrVisible(char variant, DrawImage control, string key)
        {
            // Folder highlight: the row follows the last folder index, so with scale 1 and slot 3
            // the symbol goes to Y = 34 + 144 × 2 = 322.
            if (key == "Menu.150.168")
            {
                // set highlite symbol
                int indx = folderMng.GetLastFolderIndex();
                if (indx != this._saveIndex)
                {
                    control.InsertEast = this.startHighlite.X;
                    control.InsertNorth = this.startHighlite.Y + this.HighliteOffset * (indx - 1);
                }
                return;
            }

            if (IsFileCommand(key))
            {
                // In separate-preview mode the index is 0-based from the graphics id; otherwise it
                // is the 1-based line number from the line id.
                int ix = (DrawSeperateImagePreview) ? GetGraphicsIndex(key) : GetFilesOnPageCount(key);
                GetTheFilePath(ix);
                control.Visible = DynamicText.Count >= ix;

                if(control.Visible)
                {
                    // Keys under which the plain normal and pressed control images are kept, so
                    // that lines without a preview can be given them back.
                    string ncKey = this.ParentMenu + ".1";
                    string downKey = this.ParentMenu + ".2";

                    // No preview for this key: the stored plain images are put back into image
                    // slots 0 (normal) and 1 (pressed), if they were stored.
                    if (imageMng.ContainsKey(key) == false)
                    {
                        if (IsBitmapSaved(ncKey))
                            control.SetImageInList(0, GetBitmapSaved(ncKey));
                        if (this.DrawDownImagePreview == true && IsBitmapSaved(downKey))
                            control.SetImageInList(1, GetBitmapSaved(downKey));
                    }
                    else
                    {
                        BitmapObject tmp = imageMng.GetImageObject(key) as BitmapObject;
                        // The plain image is stored only once, before any preview is drawn onto
                        // the control image.
                        if (IsBitmapSaved(ncKey) == false)
                            SetBitmapSaved(ncKey, control.TheImage);
                        DrawLineItemSymbol(control.TheImage, tmp, key);
                        if (this.DrawDownImagePreview == true)
                        {

                            // draw pressed
                            if (IsBitmapSaved(downKey) == false)
                                SetBitmapSaved(downKey, control.TheImagePressed);
                            DrawLineItemSymbol(control.TheImagePressed, tmp, key);
                        }

                    }
                } // if control is visible
            }
        }

        /// <summary>
        /// File lines use the 1-based line number and graphics controls the 0-based index + 1, so
        /// both hide once the page holds fewer entries. Other ids keep the visibility passed in.
        /// </summary>
        public override bool IsImageControlVisible(string key, bool visible)
        {
            if (IsFileCommand(key))
            {
                return DynamicText.Count >= GetFilesOnPageCount(key);
            }

            if (IsGraphicsControl(key))
            {
                return DynamicText.Count >= GetGraphicsIndex(key) + 1;
            }

            if (key == "Menu.150.152")
            {
                return showUp;
            }
            if (key == "Menu.150.153")
            {
                return showDown;
            }

            return visible;
        }

        public override bool ResetDisplay()
        {
            if (DisplayEvents.Count > 0)
            {
                // Going back pops the last display event; only a folder id is acted on, and it
                // reopens that folder at page 0 without console messages.
                string prevCommand = DisplayEvents.Pop();

                if (IsFolderCommand(prevCommand))
                {
                    // The folder slot is the last digit of the id, so "Menu.150.163" gives 3.
                    int ix = GetFolderIndex(prevCommand);
                    this.LastCommand = this.ToggleFolder(ix, 0, null);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// toggle the coordinate input mode or any other command
        /// </summary>
        /// <param name="controlId"></param>
        /// <returns>true: set closeNow</returns>
        public override bool ToggleEvent(string controlId)
        {
            if (controlId == "Serial")
            {
                return false;
            }

            // A right-click command with no file yet: CheckForNewNextCommand returns such ids
            // unchanged, and the null path picks the string overload of ProcessFileCommand, which
            // queues the command to wait for a file.
            if (this.IsRightClickCommand(controlId))
            {
                // clear last stack
                controlId = CheckForNewNextCommand(controlId, null, null);
                ProcessFileCommand(controlId, null);
            }
            else // check for touch point and contents
                if (IsFolderCommand(controlId))
                {
                    // A folder tap also drops any subfolder path and shows page 1 of that folder.
                    DisplayNewFolder(true, GetFolderIndex(controlId));
                }
                else
                    if (IsFileCommand(controlId) || IsFileCommandPreview(controlId))
                    {
                        // Line number 1-based from the line id, for example 173 gives 3; a preview
                        // id recomputes it from the preview base, for example 133 gives 3.
                        int last = this.GetFilesOnPageCount(controlId);
                        // try processing also the preview images in a separate form
                        if (IsFileCommandPreview(controlId))
                        {
                            last = this.GetFilesOnPageCountFromPreview(controlId);
                        }
                        if (DynamicText.Count >= last)
                        {
                            int[] keys = new int[DynamicText.Keys.Count];
                            DynamicText.Keys.CopyTo(keys, 0);

                            string fullFilePath = FolderFiles.Keys[keys[last - 1]];

                            // With no pending command, a tap opens the entry. The int overload may
                            // take it first, and a false result falls through to the built-in
                            // navigation below.
                            if (IsCommandStackEmpty)
                            {
                                if (!ProcessFileCommand(fullFilePath, last))
                                {
                                    string name = Path.GetFileName(fullFilePath);
                                    string extension = Path.GetExtension(fullFilePath);
                                    // The "..." entry added by ToggleFolder inside a subfolder
                                    // goes up one level and redraws the same folder slot.
                                    if (String.Compare(name, "...", StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        folderMng.RemoveSubfolder();
                                        DisplayNewFolder(false, lastfolderkey);
                                    }
                                    else
                                        if (Directory.Exists(fullFilePath))
                                        {
                                            // A tapped directory becomes the new subfolder and the
                                            // slot is listed again from page 0.
                                            folderMng.AddSubfolder(name);
                                            DisplayNewFolder(false, lastfolderkey);
                                        }
                                        else
                                            if (String.Compare(extension, ".pdf", StringComparison.OrdinalIgnoreCase) == 0)
                                            {
                                                string pdfFile = "file://" + fullFilePath;
                                                URLManager.OpenUrl(this, pdfFile.Replace(' ', '\u2000'));
                                                DisplayNewFolder(false, lastfolderkey);
                                            }
                                            else
                                            {
                                                // Any other file is the result: the task closes with
                                                // the path and sets ReturnCommand to ParentMenu +
                                                // ".154.B".
                                                SetCloseNow(fullFilePath);
                                                ReturnCommand = ParentMenu + ".154.B";
                                            }
                                }
                            }
                            else
                            {
                                // A command is pending, such as Move or Rename, so the picked file
                                // completes it. CheckForNewNextCommand fills the context slots and
                                // may replace "FileSelected" with the queued command.
                                ProcessFileCommand(CheckForNewNextCommand("FileSelected", fullFilePath, DynamicText[keys[last - 1]]),
                                    fullFilePath);
                                this.SetData("ClearToolBar", true);
                            }
                        }
                    }
                    else
                        if (controlId == "Menu.800.811")
                        {
                            // Only marks the line texts for clearing;
                            // GetArrayData("Context.Clear.All") consumes the flag.
                            clearAll = true;
                        }
                        else
                            if (controlId == "Menu.150.152")
                            {
                                // Page up and page down ask for the neighbouring page;
                                // LoadCurrentPage clamps an index past the end.
                                LoadCurrentPage(folderMng.GetLastPage() - 1);
                            }
                            else
                                if (controlId == "Menu.150.153")
                                {
                                    LoadCurrentPage(folderMng.GetLastPage() + 1);
                                }
                                else
                                    if (controlId == "Menu.150.282")
                                    {
                                        SetCloseNow(CurrentTargetFileToolOrLayer);
                                    }
                                    else
                                        if (controlId == "File.Delete.2")
                                        {
                                            // Second-stage delete works on the file path held by
                                            // folderMng rather than on a tapped line.
                                            this.ProcessFileCommand(controlId, folderMng.GetFileNameFullPath());
                                        }
                                        else
                                            if (controlId == "CancelFunction" || controlId == "Menu.900.995")
                                            {
                                                // Cancelling drops any pending file command and
                                                // marks the line texts for clearing.
                                                this.clearAll = true;
                                                this.ClearCommands();
                                            }

            // ToggleEvent never requests a close through its result; closing goes through
            // CloseNow, checked in SetChangeOfCommandOrClose.
            return false;
        }
        ////////////////////////////////////////////////////////////////////////////////////////
        //
        //  NEXT COMMANDS

        protected void DisplayNewFolder(bool clearSubFolders, int index)
        {
            // Only a folder change from the folder controls drops the subfolder path; navigation
            // inside a folder keeps it.
            if (clearSubFolders == true)
            {
                folderMng.ClearSubfolders();
            }
            clearAll = true; // delete the text
            folderMng.SetLastPage(0);
            // Passing null settings writes no console message for a missing or empty folder.
            this.LastCommand = this.ToggleFolder(index, folderMng.GetLastPage(), null);
            this.SetData("NewFolder", true);
        }
        /// <summary>
        /// Close FileStorage and go to Cofiguration
        /// </summary>
        protected void SetCloseNow(string fullFilePath)
        {
            // Menu.150 hands the path over as data, other menus store it in folderMng, and
            // Menu.152 and Menu.154 do both and also mark that a tool was chosen.
            if (this.ParentMenu == "Menu.150")
            {
                SetData("FilePath", fullFilePath);
            }
            else
                folderMng.SetLastFilePath(fullFilePath);

            if (this.ParentMenu == "Menu.152" || this.ParentMenu == "Menu.154")
            {
                SetData("FilePath", fullFilePath);
                folderMng.IsToolChosen = true;
            }

            // Once set, SetChangeOfCommandOrClose returns true on every later call.
            this.CloseNow = true;
        }
        public override ConsoleMenuEvent AddEvent(string controlId, JaltaRa.PointD currentPoint)
        {
            // The point is ignored; the id is wrapped with value 1 and pushed, and it becomes the
            // current event.
            CurrentEvent = new ConsoleMenuEvent(controlId, 1);
            MenuEvents.Push(CurrentEvent);
            return CurrentEvent;
        }

        public override string GetData(string key)
        {
            if (key == "OpenJobFullPath")
            {
                return CurrentTargetFileToolOrLayer;
            }
            else
                if (key == "LastFolderImageKey")
                {
                    // Key of the current folder control, for example slot 4 gives ParentMenu +
                    // ".164".
                    return ParentMenu + ".16" + folderMng.GetLastFolderIndex().ToString();
                }
                else
                    if (key == "ContextAction01")
                    {
                        return ContextMenuAction01;
                    }

            if (key == "ContextAction02")
            {
                return ContextMenuAction02;
            }

            if (key == "File.Show.All")
            {
                if (showAll == false)
                    return "0";
                else
                    return "1";
            }

            if (key == "DrawSeperateImagePreview")
            {
                if (DrawSeperateImagePreview == false)
                    return "0";
                else
                    return "1";
            }

            if (key.StartsWith("Alias:"))
            {
                // Strips the six-character "Alias:" prefix. Only a preview graphic in
                // separate-preview mode resolves, to the path shown in that slot of the current
                // page; any other id gives null.
                string id = key.Substring(6);
                if (DrawSeperateImagePreview && IsGraphicsControl(id))
                {
                    return GetTheFilePath(GetGraphicsIndex(id));
                }
                return null;
            }

            if (key.StartsWith("File.Preview.Key."))
            {
                // Strips the 17-character "File.Preview.Key." prefix; the rest is a full path
                // looked up on the current page.
                string pathOnly = key.Substring(17);
                return GetTheFilePreviewKey(pathOnly);
            }

            return base.GetData(key);
        }

        public override System.Collections.ArrayList GetArrayData(string key)
        {
            // "Context.Clear.All" answers only while clearAll is set and resets it, so it fires
            // once per request. "Selection.Clear.All" always answers and leaves the flag alone.
            if (key == "Context.Clear.All" || key == "Selection.Clear.All")
            {
                if (clearAll || key == "Selection.Clear.All")
                {
                    if (key != "Selection.Clear.All")
                        clearAll = false;

                    System.Collections.ArrayList clearList = new System.Collections.ArrayList();
                    // Collects the line control keys, starting at ParentMenu + ".171", for the
                    // caller to clear.
                    for (int jj = 0; jj <= LinesPerPage; jj++)
                    {
                        clearList.Add( this.GetFilePositionKey(jj));
                    }

                    return clearList;
                }
            }

            return base.GetArrayData(key);
        }

        protected string GetFilePositionKey(int ix)
        {
            return this.GetFilePositionKey(ix, false);
        }

        protected string GetFilePositionKey(int ix, bool absolute)
        {
            if (!absolute)
            {
                // Reduces ix to its offset within a page, so with 12 lines ix 27 becomes 3 and
                // gives "Menu.150.174"; absolute keeps ix as given.
                while (ix >= LinesPerPage)
                {
                    ix = ix - LinesPerPage;
                }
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
                // Same reduction for preview slots, so ix 27 with 12 lines gives "Menu.150.134".
                while (ix >= LinesPerPage)
                {
                    ix = ix - LinesPerPage;
                }
            }

            return ParentMenu + "." + (LinesFilePreviewStartKey + ix).ToString();
        }


        public override void SetData(string func, string data)
        {
            if (func == "FolderPath") // Folder exists
            {
                CurrentFolderPath = data;
            }
            else // OpenJob
                if (func == "OpenJobFullPath")
                {
                    CurrentTargetFileToolOrLayer = data;
                }
                else
                    if (func == "CurrentTextEntry") // Rename the File
                    {
                        // The entered text becomes slot 02, which File.Rename.02 reads as the new
                        // name.
                        ContextMenuAction02 = data;
                    }
                    else
                        if (func == "Reset.Right.Click")
                        {
                            this.ClearCommands();
                        }
                        else // unknown
                        {
                            base.SetData(func, data);
                        }
        }
        public void PostCommand(string command)
        {
            // Advances to the next folder slot, wrapping after 6 to 1, and queues its folder
            // command. The loop ends only when some slot is reported visible, so at least one must
            // be.
            if (command == "Next.Folder")
            {
                clearAll = true; // delete the text
                folderMng.SetLastPage(0);
                string folder16 = "";
                // For example, from slot 6 the search starts at 7, wraps to 1 and posts
                // "Menu.150.161" if that control is visible.
                int ix = lastfolderkey + 1;
                while (true)
                {
                    if (ix > 6)
                        ix = 1;

                    folder16 = ParentMenu + ".16" + ix.ToString();
                    if (this.IsImageControlVisible(folder16, true))
                        break;
                    ix++;
                }
                this.AddPostCommands(folder16);
            }
            else
                if (command == "Refresh.Folder")
                {
                    clearAll = true; // delete the text
                    int ix = lastfolderkey;
                    // Re-posts the current folder command, so the same slot is listed again.
                    this.AddPostCommands(ParentMenu + ".16" + ix.ToString());
                }
        }
        public void SetContextAction(string[] commands)
        {
            if (commands == null)
            {
                // Null clears both slots; this is how every finished or cancelled command leaves
                // the context.
                ContextMenuAction01 = ContextMenuAction02 = null;
                return;
            }

            ContextMenuAction01 = commands[0];
            if (commands.Length > 1)
            {
                // A single-element array sets slot 02 to null, so a source stored alone never
                // keeps a stale target.
                ContextMenuAction02 = commands[1];
            }
            else
                ContextMenuAction02 = null;
        }
        /// <summary>
        /// Hook for a tap with no pending command. Returning true means the subclass handled the
        /// file and the default navigation and close are skipped.
        /// </summary>
        protected virtual bool ProcessFileCommand(string fullFilePath, int index)
        {
            return false;
        }
        protected virtual string CheckForNewNextCommand(string NextCommand, string fullFilePath, string ItemText)
        {
            if (NextCommand == "FileSelected")
            {
                // wide advance commands for intermediate move context menu and current folder directory fullFilePath navigation commands
                if (Directory.Exists(fullFilePath) && GetNextCommand(true) == "File.Move.02")
                    SetContextAction(new string[] { ContextMenuAction01, fullFilePath });
                else
                    SetContextAction(new string[] { fullFilePath });

                // Only with exactly one queued command does it replace "FileSelected"; otherwise
                // "FileSelected" is returned, and it matches no case in this class's switch.
                if (nextCommandStack.Count == 1)
                    NextCommand = GetNextCommand();
            }

            return NextCommand;
        }
        protected virtual void ProcessFileCommandFinal(string NextCommand, string fullFilePath)
        {

        }
        /// <summary>
        /// Runs one file command. For most commands an empty path just queues the same command to
        /// wait for a file; a path carries it out. The result is always an empty string.
        /// </summary>
        protected virtual string ProcessFileCommand(string NextCommand, string fullFilePath)
        {
            string returnValue = "";

            switch (NextCommand)
            {


                case "File.Show.All":
                    // Flipping showAll lists the folder again from page 0; the flag is also
                    // exposed through GetData and decides whether delete removes backups.
                    showAll = !showAll;
                    this.ToggleFolder(lastfolderkey, 0, null);
                    break;

                case "File.Edit.Tool":
                    if (string.IsNullOrEmpty(fullFilePath))
                    {
                        // Without a file, Menu.152.154.B is routed to Menu.154 and Menu.152 is
                        // locked before the command is queued to wait for a file.
                        this.App.Routing.Add("Menu.152.154.B", "Menu.154");
                        this.App.Routing.Lock("Menu.152");
                        this.AddPostCommands("File.Edit.Tool", "");
                    }
                    else
                    {
                        folderMng.SetLastFilePath(fullFilePath);
                        this.AddPostCommands("File.Edit.Tool.2");
                    }
                    break;

                case "File.New.Tool":
                    // Closes with an empty path, which stands for a new tool instead of an
                    // existing file.
                    SetCloseNow("");
                    break;

                case "File.Copy":
                    if (string.IsNullOrEmpty(fullFilePath))
                    {
                        this.AddPostCommands("File.Copy", "");
                    }
                    else
                    {
                        ClearCommands();
                        // The copy gets a "_Copy" suffix and version from Utility. Its path is
                        // added to the sorted list, and SortedList.Add throws if that key is
                        // already present.
                        string PdfPath = Utility.CopyExistingFileWithSuffixAndVersion(fullFilePath, "_Copy");
                        ProcessFileCommandFinal(NextCommand, PdfPath);
                        FolderFiles.Add(PdfPath, true);
                        LoadCurrentPage();
                        clearAll = true;
                        this.SetData("ReDrawAll", true);
                    }
                    break;

                case "File.Rename":
                    if (string.IsNullOrEmpty(fullFilePath))
                    {
                        this.AddPostCommands("File.Rename", "");
                    }
                    else
                    {
                        this.AddPostCommands("DGS.Keyboard.100");
                        // Opens the keyboard and stores the file in slot 01 and "File.Rename.02"
                        // in slot 02; the entered text later overwrites slot 02 through
                        // SetData("CurrentTextEntry").
                        this.SetContextAction(new string[] { fullFilePath, "File.Rename.02" });
                    }
                    break;
                case "File.Rename.02":
                case "File.Rename.03":
                    ClearCommands();
                    // Only .02 renames; .03 only clears the commands and the context and redraws.
                    if (NextCommand == "File.Rename.02")
                    {
                        // The rename uses slot 01 as the file and slot 02 as the new name. The
                        // returned path then replaces the old key in the list and in the open-job
                        // path, and a Rename.Job task passes the change on.
                        string newname = Utility.RenameExistingFile(this.ContextMenuAction01, this.ContextMenuAction02);
                        SetFullFilePath(ContextMenuAction01, newname);
                        if (FolderFiles.ContainsKey(ContextMenuAction01))
                            FolderFiles.Remove(ContextMenuAction01);
                        FolderFiles.Add(newname, true);

                        this.EntityRenameManager = new RenameManager(this.App.PgmSet);
                        this.EntityRenameManager.AddTask(ContextMenuAction01, newname, "Rename.Job",
                            ParentMenu);
                    }
                    this.SetData("ReDrawAll", true);
                    LoadCurrentPage();
                    clearAll = true;
                    this.SetContextAction(null);
                    break;

                case "File.Move":
                    if (string.IsNullOrEmpty(fullFilePath))
                    {
                        this.AddPostCommands("File.Move", "");
                    }
                    else
                    {
                        // Stores the source in slot 01 and queues File.Move.02, so the next file
                        // pick supplies the target.
                        this.AddPostCommands("File.Move.02", "");
                        this.SetContextAction(new string[] { fullFilePath });
                    }
                    break;
                case "File.Move.02":
                    {
                        bool addToFolderCollection = true;
                        ClearCommands();
                        string extension = Path.GetExtension(this.ContextMenuAction01);
                        string filename = Path.GetFileNameWithoutExtension(this.ContextMenuAction01);
                        // The default target is the folder from SetData("FolderPath") with the
                        // same name and extension; a picked directory in slot 02 overrides it.
                        string newname = this.CurrentFolderPath + Path.DirectorySeparatorChar + filename + extension;
                        if (!string.IsNullOrEmpty(this.ContextMenuAction02) && Directory.Exists(this.ContextMenuAction02))
                        {
                            // The item moves into a picked directory, so its new path is not added
                            // to FolderFiles.
                            addToFolderCollection = false;
                            newname = this.ContextMenuAction02 + Path.DirectorySeparatorChar + filename + extension;
                        }

                        // Moving an item onto its own path does nothing except clear the context.
                        if (newname != this.ContextMenuAction01)
                        {
                            int xx = 1;
                            if (Directory.Exists(this.ContextMenuAction01))
                            {
                                // Adds a number until the name is free, for example name1, name2.
                                while (Directory.Exists(newname))
                                {
                                    // Each try rebuilds the name from the original, so suffixes do
                                    // not pile up: with "Plan" and "Plan1" taken, the result is
                                    // "Plan2".
                                    newname = Path.GetDirectoryName(newname) + Path.DirectorySeparatorChar + filename + xx.ToString() + extension;
                                    xx++;
                                }

                                SetFullFilePath(ContextMenuAction01, newname);
                                Directory.Move(this.ContextMenuAction01, newname);
                                if (FolderFiles.ContainsKey(ContextMenuAction01))
                                    FolderFiles.Remove(ContextMenuAction01);
                            }
                            else
                            {
                                while (File.Exists(newname))
                                {
                                    newname = Path.GetDirectoryName(newname) + Path.DirectorySeparatorChar + filename + xx.ToString() + extension;
                                    xx++;
                                }

                                SetFullFilePath(ContextMenuAction01, newname);
                                // A file is moved as copy then delete, after a free name was found
                                // with the same numbering.
                                File.Copy(ContextMenuAction01, newname);
                                File.Delete(ContextMenuAction01);
                                if (FolderFiles.ContainsKey(ContextMenuAction01))
                                    FolderFiles.Remove(ContextMenuAction01);
                                // Only the Menu.150 browser records a Rename.Job task for a moved
                                // file.
                                if (this.ParentMenu == "Menu.150")
                                {
                                    this.EntityRenameManager = new RenameManager(this.App.PgmSet);
                                    this.EntityRenameManager.AddTask(ContextMenuAction01, newname, "Rename.Job",
                                        ParentMenu);
                                }
                            }
                            if (addToFolderCollection)
                                FolderFiles.Add(newname, true);

                            LoadCurrentPage();
                            this.SetData("ReDrawAll", true);
                        }

                        clearAll = true;
                        this.SetContextAction(null);
                    }
                    break;

                case "File.Delete":
                case "File.Delete.2":
                    if (string.IsNullOrEmpty(fullFilePath))
                    {
                        // With no file, only File.Delete waits for a pick; File.Delete.2 with an
                        // empty path does nothing.
                        if (NextCommand == "File.Delete")
                            this.AddPostCommands("File.Delete", "");
                    }
                    else
                    {
                        SetCommandStack(NextCommand);
                        if (Directory.Exists(fullFilePath))
                        {
                            SetFullFilePath(fullFilePath, null);
                            // Directories are removed recursively, and the open-job path is set to
                            // null if it pointed at the deleted item.
                            Directory.Delete(fullFilePath, true);
                            if (FolderFiles.ContainsKey(fullFilePath))
                                FolderFiles.Remove(fullFilePath);
                        }
                        else
                            if (File.Exists(fullFilePath))
                            {
                                SetFullFilePath(fullFilePath, null);
                                File.Delete(fullFilePath);
                                if (FolderFiles.ContainsKey(fullFilePath))
                                    FolderFiles.Remove(fullFilePath);

                                // Backups are removed together with the file only while hidden
                                // files are not shown.
                                if (showAll == false)
                                    Utility.DeleteBackups(fullFilePath);

                            }

                        // If the current page became empty, the previous one is shown: with 25
                        // files on page 2, deleting the 25th leaves 24, page 2 adds no line and
                        // page 1 is loaded.
                        if (LoadCurrentPage() < 1)
                        { // deleted the first entry
                            LoadCurrentPage(folderMng.GetLastPage() - 1);
                        }

                        clearAll = true;
                        this.SetData("ReDrawAll", true);
                    }
                    break;

                default:
                    break;

            } // switch

            return returnValue;
        } // ProcessFileCommand

        /// <summary>
        /// get the file name of the file position 0 .. 11
        /// </summary>
        /// <param name="index">file position 0 to FILES_PER_PAGE - 1</param>
        /// <returns></returns>
        private string GetTheFilePath(int index)
        {
            string fullFilePath = "";

            // Maps a 0-based slot on the current page to a list position, for example page 1, slot
            // 3 and 12 lines give index 15. Past the end it gives an empty string.
            int skip = folderMng.GetLastPage() * LinesPerPage;

            if (FolderFiles.Keys.Count > index + skip)
            {
                fullFilePath = FolderFiles.Keys[index + skip];
            }

            return fullFilePath;
        }
        private string GetTheFilePreviewKey(string pathOnly)
        {
            // Scans only the current page's range of list positions, counting the slot of each
            // entry, and compares paths without regard to case.
            int xx = folderMng.GetLastPage() * LinesPerPage;
            int yyy = xx + LinesPerPage - 1; // check if file index is displayed with a PolySet image(not the preview image)
            int ix = 0;
            int returnIx = 0;
            bool found = false;

            foreach (string s in FolderFiles.Keys)
            {
                if (ix >= xx)
                {
                    if (ix > yyy)
                        break;

                    if (string.Compare(s, pathOnly, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        found = true;
                        break;
                    }

                    returnIx++;
                }
                ix++;
            }

            // A match turns into the slot's control key, the preview key in separate-preview mode
            // and the line key otherwise; a path not on this page gives null.
            if (found && ix < FolderFiles.Keys.Count)
            {
                if (DrawSeperateImagePreview)
                    return this.GetFilePreviewPositionKey(returnIx).ToString();
                else
                    return this.GetFilePositionKey(returnIx).ToString();
            }

            return null;
        }
        protected bool IsFileCommand(string id)
        {
            int ix = this.GetFilesOnPageCount(id);
            // True only for line numbers 1 to LinesPerPage, so with 12 lines ids 171 to 182 count
            // as file lines.
            return (ix < 1 || ix > LinesPerPage) ? false : true; ;
        }
        protected bool IsFileCommandPreview(string id)
        {
            int ix = this.GetFilesOnPageCountFromPreview(id);
            return (ix < 1 || ix > LinesPerPage) ? false : true; ;
        }

        protected bool IsFolderCommand(string id)
        {
            int ix = Utility.GetConsoleId(id);
            // Folder controls are the console ids 161 to 166.
            return (ix <= 0 || ix < 161 || ix > 166) ? false : true;
        }
        protected bool IsGraphicsControl(string id)
        {
            int ix = Utility.GetConsoleId(id);
            // Preview graphics span ids 131 up to and including 131 + LinesPerPage.
            return (ix <= 0 || ix < LinesFilePreviewStartKey || ix > LinesFilePreviewStartKey + LinesPerPage) ? false : true;
        }
        private int GetFolderIndex(string id)
        {
            if (String.IsNullOrEmpty(id) == false && id.Length > 1)
            {
                // Reads only the last character, so ids with a two-digit slot number do not work;
                // a non-digit or too-short id gives slot 1.
                string ix = id.Substring(id.Length - 1, 1);
                int tryNumber = 0;
                if (int.TryParse(ix, out tryNumber))
                    return tryNumber;
            }

            return 1;
        }
        protected int GetFilesOnPageCount(string id)
        {
            // Returns the 1-based line number, id − 170 with the default start key, or −1 when the
            // console id is not positive.
            int ix = Utility.GetConsoleId(id);
            if (ix > 0)
                return (ix - (LinesStartKey - 1));
            else
                return -1;
        }
        protected int GetFilesOnPageCountFromPreview(string id)
        {
            int ix = Utility.GetConsoleId(id);
            // Same 1-based mapping for preview ids, id − 130 by default.
            if (ix > 0)
                return (ix - (LinesFilePreviewStartKey - 1));
            else
                return -1;
        }

        protected int GetGraphicsIndex(string id)
        {
            // 0-based preview slot, id − 131 by default, matching GetTheFilePath's index.
            int ix = Utility.GetConsoleId(id);
            if (ix > 0)
                return (ix - LinesFilePreviewStartKey);
            else
                return -1;
        }
        protected int LoadCurrentPage()
        {
            return this.LoadCurrentPage(folderMng.GetLastPage());
        }
        protected int LoadCurrentPage(int page)
        {
            // Any page load turns off the large preview and the grid view.
            this.SetData("Show.Large.Preview", false);
            this.App.PgmSet.SetViewSetting("View.Grid", false);
            int xx = 0;
            int zzz = 0;
            int ii = this.FolderFiles.Keys.Count;
            if (page > -1)
            {
                // Clamps a page past the end: with 30 entries and 12 lines, page 3 (36) drops to
                // page 2 (24). A count that is an exact multiple keeps the empty last page, which
                // delete relies on.
                while (page * LinesPerPage > ii)
                {
                    page--;
                }
                // Only a page of zero or above is recorded; otherwise page 0 is stored in
                // folderMng.
                xx = page;
            }

            int wz = page * LinesPerPage;
            int yz = wz + LinesPerPage;

            this.DynamicText.Clear();
            showUp = (page > 0) ? true : false;

            int mm = 0;
            foreach (string folderKey in FolderFiles.Keys)
            {
                // Skips entries until the page start, then takes titled entries with absolute
                // keys. An entry whose title is empty takes no position.
                if (mm >= wz || DynamicText.Count > 0)
                {
                    string useF = GetFileEntryTitle(wz, folderKey);
                    if (String.IsNullOrEmpty(useF) == false)
                    {
                        if (wz < yz)
                        {
                            this.DynamicText.Add(wz, useF);
                            zzz++;
                        }
                        wz++;
                    }
                }
                else
                {
                    mm++;
                }
                // wz keeps counting past the page, so one more titled entry pushes it above yz and
                // sets showDown. With 30 entries, page 1 ends at 25 > 24 (more) and page 2 ends at
                // 30 (none).
                if (wz > yz)
                    break;
            }
            showDown = wz > yz ? true : false;



            folderMng.SetLastPage(xx);
            this.lastpagekey = xx;
            // Returns the number of lines put on the page.
            return zzz;
        }
        protected string ToggleFolder(int id, int page, CurrentSettings set)
        {
            // A refused toggle leaves all state alone and returns an empty command.
            if (this.ToggleFolderAllowed(id, page, set) == false)
            {
                return "";
            }

            string lastError = "";
            lastfolderkey = id;
            lastpagekey = page;

            folderMng.SetLastPage(page);

            string folder = folders[id];

            // the USB device has no folder name
            if (id == 6 && string.IsNullOrEmpty(folder))
            {
                // An empty name in slot 6 is treated as the USB device.
                folder = "USB";
            }

            // Stores the folder in folderMng and gets back its path, which is checked for
            // existence; the path with the subfolder added is then listed.
            string folderU = folderMng.SetLastFolderAndFolderPath(folder);
            string folderP = folderMng.GetLastFolderPathAndSubfolder();

            this.FolderFiles.Clear();

            if (String.IsNullOrEmpty(folder) == false)
            {
                if (Directory.Exists(folderU))
                {
                    this.SetData("folder.exists", true);
                    string[] files = GetFolderFiles(folderP, id, page, ref lastError);
                    if (folderMng.IsSubfolder())
                    {
                        // Inside a subfolder, a "..." entry is listed so that tapping it goes up a
                        // level.
                        this.FolderFiles.Add("...", true);
                    }

                    if (files != null)
                    {
                        foreach (string s in files)
                        {
                            // Empty paths and entries without a title are left out, so the base
                            // hook's single empty string lists nothing.
                            if (!String.IsNullOrEmpty(s) && !String.IsNullOrEmpty(GetFileEntryTitle(0, s)))
                            {
                                // exclude invalid files
                                this.FolderFiles.Add(s, true);
                            }
                        }
                    }
                    else // empty directory
                    {
                        if (set != null)
                            set.ConsoleMng.WriteLineFormat("Empty-Folder", folderU);
                    }
                } // Directory exists
                else
                {
                    // A missing folder is reported only when settings are passed; without them,
                    // only the USB slot clears folder.exists.
                    if (set != null)
                    {
                        this.SetData("folder.exists", false);
                        set.ConsoleMng.WriteLineFormat("Missing-Folder", folderU);
                    }
                    else
                        if (folder == "USB")
                        {
                            this.SetData("folder.exists", false);
                        }
                }
            }


            // Always rebuilds the page, even for a missing folder, so old lines are cleared.
            this.LoadCurrentPage(page);

            // Returns the folder's control key, for example slot 2 gives "Menu.150.162"; callers
            // store it as LastCommand.
            return ParentMenu + ".16" + id.ToString();
        }

        /// <summary>
        /// Hook for the folder listing; the base returns a single empty string, which ToggleFolder
        /// skips.
        /// </summary>
        protected virtual string[] GetFolderFiles(string path, int id, int page, ref string errorMessage)
        {
            return new string[] { "" };
        }

        protected virtual string GetFileEntryTitle(int pos, string fullPath)
        {
            // The title is the name without extension, so a path like "C:\x\.cfg" gives an empty
            // title and is not listed.
            return Path.GetFileNameWithoutExtension(fullPath);
        }


        private void SetFullFilePath(string matchingPath, string newPath)
        {
            // Only when the open-job path matches, ignoring case, is it moved to newPath; null
            // marks it deleted.
            if (String.Compare(CurrentTargetFileToolOrLayer, matchingPath, StringComparison.OrdinalIgnoreCase) == 0)
                CurrentTargetFileToolOrLayer = newPath;
        }
    } // class
} // namespace
