/*
 * Runs a folder-based editor for one lathe tool symbol file. The constructor opens the file, or
 * creates a new one and saves it at once. Each pick in one of six folders changes the held
 * SymbolLathe and writes it back through SaveSymbol. Values that need typed input are requested
 * through SetContextAction and come back later as named commands, which the string overload of
 * ProcessFileCommand handles. The lastfolderkey value selects behaviour everywhere, and Close
 * either deletes a new file that was never touched or saves the final state.
 */
using System;
using System.Drawing;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DrawTools
{
    [ComVisible(false)]
    public class FileStorageManagerLatheNewTool : FileStorageManager
    {
        #region Class Data

        /// <summary>
        /// True when the constructor found no file on disk. Together with touched it decides
        /// whether Close deletes the freshly saved file, and it makes ordinary picks move on to the
        /// next folder instead of staying.
        /// </summary>
        private bool isNewFile;
        /// <summary>
        /// Set only when a folder entry is picked in the index-based ProcessFileCommand. A new file
        /// that stays untouched is removed again on Close.
        /// </summary>
        private bool touched;
        /// <summary>
        /// Keeps the cut-off length message in GetFolderFiles to at most one showing per manager
        /// instance.
        /// </summary>
        private bool cutedgemessageShown;

        /// <summary>
        /// Path captured before a rename prompt opens. The "Save.Tool.File.Name" command builds the
        /// new path in this path's folder and deletes the file at this path.
        /// </summary>
        private string currentToolSymbolFileSave = "";

        private CommonSettings.SymbolLathe currentSymbol;
        /// <summary>
        /// Geometry written alongside the symbol by SaveSymbol. It is replaced from defaults, from
        /// an insert symbol file or from an imported geometry file.
        /// </summary>
        private ArrayList symbolGeometry = new ArrayList();
        /// <summary>
        /// Geometry passed to SaveSymbolWorker for the small guide files written by
        /// SaveInputGuideSymbol. It is cleared on Close.
        /// </summary>
        private ArrayList symbolGuideGeometry = new ArrayList();
        /// <summary>
        /// One slot per folder 1 to 6, indexed by lastfolderkey minus one. Each slot holds the
        /// position key of the entry that matches the current symbol, or "" when nothing is marked.
        /// </summary>
        private string[] currentSelectedItemName = new string[6];

        /// <summary>
        /// Derived from the file path. It drives the overrides applied on save, cut edge length get
        /// and set, folder visibility and the cut-off message.
        /// </summary>
        private CommonSettings.SymbolLathe.EditorType toolType;
        /// <summary>
        /// Fallback labels for the folder-6 titles; the constructor replaces both with resource
        /// strings.
        /// </summary>
        private string TextW = "Wear";
        private string TextO = "Orientation";

        #endregion
        //=================================================================================

        #region Constructor - Destructor

        public FileStorageManagerLatheNewTool(string currentSetName, DrawControlManager dcm, ResourcesBase.FileFolderManager ffMng, string fileName, int lines) : base(currentSetName, dcm, ffMng, fileName, lines)
        {
            symbolGuideGeometry = CommonSettings.SymbolBase.GetEmptyGeometry();
            this.App.Routing.Clear();
            this.toolType = CommonSettings.SymbolLathe.GetToolEditorType(this.CurrentToolOrSymbolFileFullPath);

            // A missing file means a new tool. A symbol is built with the program's distance
            // metric and given default geometry, then seeded either from a default symbol file in
            // the same folder or from defaults derived from the path.
            if (!File.Exists(this.CurrentToolOrSymbolFileFullPath))
            {
                this.isNewFile = true;
                this.currentSymbol = new CommonSettings.SymbolLathe(this.App.PgmSet.DistanceMetric);

                this.symbolGeometry = CommonSettings.SymbolBase.GetDefaultGeometry(this.App.PgmSet.GetUnitSettings.IsMetric());

                string folder = Path.GetDirectoryName(this.CurrentToolOrSymbolFileFullPath);
                // The default symbol sits beside the tool file under a fixed name. Its settings
                // are copied in, but shape name and key are blanked, so ToggleFolderAllowed keeps
                // every folder past the first locked until a shape is chosen.
                string configMC_Setup = folder + Path.DirectorySeparatorChar + File_MCD.MC_Constants.DEFAULT_SYMBOL_NAME;

                if (File.Exists(configMC_Setup))
                {
                    CommonSettings.SymbolLathe tempFile = Utility.GetSymbolLatheFromFileSystem(configMC_Setup);

                    if (tempFile != null)
                    {
                        tempFile.CopyTo(this.currentSymbol);

                        this.currentSymbol.ShapeName = this.currentSymbol.ShapeKey = "";
                    }
                }
                else if(this.currentSymbol.SetDefaults(this.CurrentToolOrSymbolFileFullPath) == true)
                {
                    this.symbolGeometry = CommonSettings.SymbolBase.GetDefaultGeometry
                                         (this.App.PgmSet.GetUnitSettings.IsMetric(), false, this.currentSymbol.ShapeKey);

                    if (CommonSettings.SymbolLathe.IsCutoffOnly(this.CurrentToolOrSymbolFileFullPath) == true)
                    {
                        this.SetData("Show.Cutoff.Message", true);
                    }
                }
                // Written at once so the file exists on disk during editing. Close deletes it
                // again if no entry was ever picked.
                this.SaveSymbol();
            }
            else
            {
                // An existing file is read back and its path recorded as the last one used.
                this.OpenSymbol();
                this.folderMng.SetLastFilePath(fileName);
            }

            this.currentSymbol.SetDisplayPaths(fileName, this.App.PgmSet.GetGeneralSettings.ConfigFiles);

            // Starts with no marked entry in any folder. IsCurrentOptionSelected fills the slots
            // as page titles are built.
            for (int ix = 0; ix < this.currentSelectedItemName.Length; ix++) { this.currentSelectedItemName[ix] = ""; }

            this.SetData("Build.Preview.Bitmap", true);

            // Loaded only after the symbol is ready, because entry titles and selection marks read
            // currentSymbol.
            this.LoadCurrentPage();

            this.toolType = CommonSettings.SymbolLathe.GetToolEditorType(this.CurrentToolOrSymbolFileFullPath);

            this.TextW = ResourcesBase.PDN_Resources.GetString("SELDAVEX.Wear.Text");
            this.TextO = ResourcesBase.PDN_Resources.GetString("SELDAVEX.Orientation.Text");
        }
        #endregion
        //=================================================================================

        #region Close functions

        public override string Close()
        {
            // For an untouched new file, the file written by the constructor is deleted and the
            // path nulled. Otherwise the final state is saved before the geometry lists are
            // cleared and the symbol dropped.
            if (this.isNewFile && this.touched == false)
            {
                if (File.Exists(this.CurrentToolOrSymbolFileFullPath)) { File.Delete(this.CurrentToolOrSymbolFileFullPath); }

                this.CurrentToolOrSymbolFileFullPath = null;
            }
            else
            {
                this.SaveSymbol();
            }

            this.symbolGeometry.Clear();
            this.symbolGuideGeometry.Clear();

            // After this, the null guards in ProcessFileCommand, GetData, SaveSymbol and the title
            // code return early or skip their work.
            this.currentSymbol = null;

            return base.Close();
        }
        #endregion
        //=================================================================================

        #region Toggle Logic

        public override bool ToggleFolderAllowed(int id, int page, CommonSettings.CurrentSettings set)
        {
            // Folder 1 is always reachable. Any higher folder is refused with an error text while
            // the symbol has no shape key, as with a new file seeded from the default symbol.
            if (id > 1 && (this.currentSymbol != null) && string.IsNullOrEmpty(this.currentSymbol.ShapeKey))
            {
                this.ErrorText = "Please select a shape";
                return false;
            }
            return true;
        }
        public override bool ToggleEvent(string controlId)
        {
            // "Serial" is reported as not handled and is not passed on to the base.
            if (controlId == "Serial") { return false; }

            else if (controlId == "Menu.400.447")
            {
                // The path is captured before the rename prompt, so "Save.Tool.File.Name" can
                // later delete this file after the symbol is written under the new name.
                this.currentToolSymbolFileSave = this.CurrentToolOrSymbolFileFullPath;

                this.AddPostCommands(new string[] { "SELDAVEX.Keyboard.120" });

                // The context action pairs the starting text for the prompt, here the file name
                // without extension, with the command to run when it is confirmed.
                this.SetContextAction(new string[] 
                    {Path.GetFileNameWithoutExtension(this.CurrentToolOrSymbolFileFullPath), 
                                "Save.Tool.File.Name"});

                return true;
            }
            else if (controlId == "Menu.154.267")
            {
                // Turns the grid on, centres it and enables the large preview, then queues a full
                // rebuild. The "Menu.154.2672" branch turns grid and preview off again but leaves
                // the centring setting as it was.
                this.App.PgmSet.SetViewSetting("View.Grid", true);

                this.App.PgmSet.GridAlignCentre = true;
                this.SetData("Show.Large.Preview", true);

                this.nextCommandStack.Push("RebuildAll");

                return true;
            }
            else if (controlId == "Menu.154.2672")
            {
                this.App.PgmSet.SetViewSetting("View.Grid", false);

                this.SetData("Show.Large.Preview", false);

                this.nextCommandStack.Push("RebuildAll");

                return true;
            }
            return base.ToggleEvent(controlId);
        }
        #endregion
        //=================================================================================

        #region Symbol creating, saving and raw symbol updating

        private void OpenSymbol()
        {
            // The geometry list is handed to the reader. Control data already typed as SymbolLathe
            // is used as is, other control data is converted through the constructor, and a file
            // with no control data yields a blank symbol.
            File_MCD.MCsymbolfile currentSymbolFile =
                new File_MCD.MCsymbolfile(this.CurrentToolOrSymbolFileFullPath, this.symbolGeometry);

            if (currentSymbolFile.HasControlData())
            {
                if (currentSymbolFile.ControlData is CommonSettings.SymbolLathe)
                {
                    this.currentSymbol = (CommonSettings.SymbolLathe)currentSymbolFile.ControlData;
                }
                else
                {
                    this.currentSymbol = new CommonSettings.SymbolLathe(currentSymbolFile.ControlData);
                }
            }
            else
            {
                this.currentSymbol = new CommonSettings.SymbolLathe(this.App.PgmSet.DistanceMetric);
            }
        }
        public void UpdateCustomInsertSymbol(DrawAreaControl dac, string fileNameAndPath)
        {
            string name = Path.GetFileNameWithoutExtension(fileNameAndPath);

            string ext = Path.GetExtension(fileNameAndPath);

            // Files with a tool extension supply shape data through UpdateInsertSymbol. Geometry
            // files are converted into symbol geometry. Any other file only produces an invalid
            // balloon, and nothing is saved.
            if (CommonSettings.CSconstants.IsDGSToolExtension(ext) == true)
            {
                this.UpdateInsertSymbol(fileNameAndPath);

                this.SaveSymbol();
                this.SetData("Build.Preview.Bitmap", true);

                dac.ShowBalloon(name + " Ok.", true);
            }
            else if (CommonSettings.CSconstants.IsExtensionGeometry(ext) == true)
            {
                // File managers are set up for the conversion and cleared right after it;
                // sectorSize comes back by reference.
                dac.FileOpenMng.SetNewFileManagers(dac);
                double sectorSize = 0;
                this.symbolGeometry = dac.FileOpenMng.GetGeometryAsSymbol(dac, fileNameAndPath, 2, true, ref sectorSize);
                dac.FileOpenMng.ClearFileManagers(true);

                this.currentSymbol.SetSymbolShape(name, true);

                // Cut edge length and width both take the returned sector size as text with four
                // decimals; for example, 12.5 becomes "12.5000".
                this.currentSymbol.CutEdgeLength = this.currentSymbol.CutEdgeWidth = sectorSize.ToString("0.0000");

                this.SaveSymbol();
                this.SetData("Build.Preview.Bitmap", true);

                dac.ShowBalloon(name + " Ok.", true);
            }
            else
            {
                dac.ShowBalloon(name + " INVALID. Try again.", true);
            }
        }
        private void UpdateInsertSymbol(string fileNameAndPath)
        {
            string name = Path.GetFileNameWithoutExtension(fileNameAndPath);
            // Cleared before being given to the reader, so the reader starts from an empty list
            // rather than the old shape's geometry.
            this.symbolGeometry.Clear();
            File_MCD.MCsymbolfile currentFile = 
                new File_MCD.MCsymbolfile(fileNameAndPath, this.symbolGeometry);

            // The shape is first set from the file name. When the file carries SymbolInsert
            // control data, that data's shape name, key and angle replace it.
            this.currentSymbol.SetSymbolShape(name, false);

            if (currentFile.HasControlData() && currentFile.ControlData is CommonSettings.SymbolInsert)
            {
                CommonSettings.SymbolInsert oldSymbol = (CommonSettings.SymbolInsert)currentFile.ControlData;
                this.currentSymbol.ShapeName = oldSymbol.ShapeName;
                this.currentSymbol.ShapeKey = oldSymbol.ShapeKey;
                this.currentSymbol.ShapeAngle = oldSymbol.ShapeAngle;
            }
        }
        private void SaveSymbol()
        {
            // Does nothing once Close has dropped the symbol.
            if (this.currentSymbol != null)
            {
                // Overrides for the editor type are applied before writing, so the saved data
                // matches the tool type.
                this.currentSymbol.SetOverrides(this.toolType);

                Utility.SaveSymbolWorker(this.CurrentToolOrSymbolFileFullPath, 
                                        this.symbolGeometry, 
                                        this.currentSymbol);

                // Records the path and refreshes the display paths afterwards; this matters after
                // a rename has changed CurrentToolOrSymbolFileFullPath.
                this.folderMng.SetLastFilePath(this.CurrentToolOrSymbolFileFullPath);

                this.currentSymbol.SetDisplayPaths(this.CurrentToolOrSymbolFileFullPath, this.App.PgmSet.GetGeneralSettings.ConfigFiles);
            }
        }
        /// <summary>
        /// Distance guide names end in " mm" or " in", depending on the unit setting. Angle guide
        /// names use a prefix and no suffix.
        /// </summary>
        private void SaveInputGuideSymbolDistance(double distance, string xmldata)
        {
            this.SaveInputGuideSymbol(distance, xmldata, "", this.App.PgmSet.GetUnitSettings.IsMetric() ? " mm" : " in");
        }
        private void SaveInputGuideSymbolAngle(double distance, string xmldata, string prefix)
        {
            this.SaveInputGuideSymbol(distance, xmldata, prefix, "");
        }
        private void SaveInputGuideSymbol(double distance, string xmldata, string prefix, string suffix)
        {
            // The name is the last folder path plus the prefix, the text DistanceText gives for
            // the value, and the suffix. The "Z " prefix used for approach angles matches the "Z"
            // test in IsCurrentOptionSelected.
            string fileNameAndPath = this.folderMng.GetLastFolderPathAndSubfolder() + Path.DirectorySeparatorChar +
                                    prefix + this.App.PgmSet.DistanceText(distance, false, 1) + suffix;

            // A file is written only when none of that name exists. Repeating a value therefore
            // neither rewrites it nor runs the removal call with its limit of 5 and the ".sym"
            // extension.
            if (File.Exists(fileNameAndPath) == false)
            {
                Utility.RemoveOldJobOrConfigFiles(fileNameAndPath, 5, true, prefix,
                    new string[] { ".sym" });

                Utility.SaveSymbolWorker(fileNameAndPath, this.symbolGuideGeometry, xmldata);
            }
        }

        #endregion
        //=================================================================================

        #region Draw

        public override bool IsImageControlVisible(string key, bool visible)
        {
            // In large preview mode, file commands, folder commands and the listed menu keys are
            // hidden. Otherwise folder commands follow the tool type and whether the symbol is
            // circular, "Menu.154.2672" is hidden, and all other keys go to the base.
            if (IsDataTrue("Show.Large.Preview"))
            {
                if (this.IsFileCommand(key) ||
                    key == "Menu.154.267" ||
                    key == "Menu.150.152" ||
                    key == "Menu.150.153" ||
                    this.IsFolderCommand(key)) { return false; }
            }
            else if (this.IsFolderCommand(key))
            {
                return CommonSettings.SymbolLathe.IsToolEditFolderVisible(this.toolType, key, this.currentSymbol != null && this.currentSymbol.IsCircular);
            }
            else if (key == "Menu.154.2672")
            {
                return false;
            }
            return base.IsImageControlVisible(key, visible);
        }

        public override void DrawLineItemSymbol(Base.Images.BitmapObject controlImage, Base.Images.BitmapObject preview, string key)
        {
            if (controlImage != null && preview != null)
            {
                using (Base.Drawing.GraphicsObject g = Base.Platform.GetGraphics(controlImage,
                    Base.Drawing.GraphicsObject.StatisticsSubject(Base.Drawing.GraphicsObject.StatisticsSource.SingleBitmapImageSymbol)))
                {
                    // Additional symbols are drawn first, so the preview is painted over them.
                    this.DrawAdditionalSymbols(g, key);

                    // By default the preview is placed at 15,15 and scaled to 10/13 of its size;
                    // "Menu.154.267" uses 60,40 and 10/6. For example, a preview 130 pixels wide
                    // becomes 100 wide by default and 1300/6 = 216 wide for that key (integer
                    // division), before ConsoleScale is applied.
                    int x = 15;
                    int y = 15;
                    int factor = 13;

                    if (key == "Menu.154.267")
                    {
                        x = 60;
                        y = 40;
                        factor = 6;
                    }


                    DrawingToolsEx.DrawImage(g, preview, (int)(x * ConsoleScale.X), (int)(y * ConsoleScale.Y),
                                        (int)((preview.Width * 10 / factor) * ConsoleScale.X),
                                        (int)((preview.Height * 10 / factor) * ConsoleScale.Y),
                                        0, 0, preview.Width, preview.Height);
                }
            }
        }
        public override void SetControlPositionOrVisible(char variant, DrawImage control, string key)
        {
            // A control hidden by the current event starts out invisible. In large preview mode,
            // visibility is then recomputed by IsImageControlVisible, which receives the current
            // state.
            if (this.CurrentEvent != null && this.CurrentEvent.IsControlHidden(key))
            {
                control.Visible = false;
            }

            if (IsDataTrue("Show.Large.Preview"))
            {
                control.Visible = this.IsImageControlVisible(key, control.Visible);
            }
            else if (key == "Menu.154.2672")
            {
                control.Visible = false;
            }

            // Only visible controls with a stored image are painted. "Menu.154.267" gets the
            // scaled preview and "Menu.154.2672" gets its image drawn unscaled.
            if (control.Visible && this.imageMng.ContainsKey(key))
            {
                if (key == "Menu.154.267")
                {
                    Base.Images.BitmapObject preview = this.imageMng.GetImageObject(key);

                    this.DrawLineItemSymbol(control.TheImage, preview, key);
                }
                if (key == "Menu.154.2672")
                {
                    Base.Images.BitmapObject control2 = this.imageMng.GetImageObject(key);

                    if (control.TheImage != null && control2 != null)
                    {
                        using (Base.Drawing.GraphicsObject g = Base.Platform.GetGraphics(control.TheImage,
                            Base.Drawing.GraphicsObject.StatisticsSubject(Base.Drawing.GraphicsObject.StatisticsSource.SingleBitmapImageSymbol)))
                        {
                            int x = control.TheImage.Width;
                            int y = control.TheImage.Height;

                            int dx = 0;
                            int dy = 0;

                            // Each offset is minus half the size difference. For example, a
                            // control 100 wide with an image 120 wide gives dx -10, which centres
                            // the image and cuts off its edges.
                            if (control2.Width != x)
                            {
                                int add = Math.Abs(control2.Width - x);
                                dx = -1 * add / 2;
                            }
                            if (control2.Height != y)
                            {
                                int add = Math.Abs(control2.Height - y);
                                dy = -1 * add / 2;
                            }
                            DrawingToolsEx.DrawImageUnscaled(g, control2, new Base.Drawing.Rectangle(dx, dy, control2.Width, control2.Height));
                        }
                    }
                }
            }

            // Only visible controls reach the base positioning.
            if (control.Visible)
            {
                base.SetControlPositionOrVisible(variant, control, key);
            }
        }
        #endregion
        //=================================================================================

        #region Get Data

        public override string GetData(string key)
        {
            string fileName = "";
            if (key == "current.filename")
            {
                return this.CurrentToolOrSymbolFileFullPath;
            }
            else if(key == "Selection.Current")
            {
                // Reads the selection slot for the current folder, filled by
                // IsCurrentOptionSelected. The characters after the ninth are parsed as the
                // entry's position number.
                fileName = this.currentSelectedItemName[this.lastfolderkey - 1];

                if (string.IsNullOrEmpty(fileName) == false && fileName.Length > 9)
                {
                    int filePos = 0;

                    if (int.TryParse(fileName.Substring(9), out filePos))
                    {
                        // A position beyond the first page counts only if it lies on the page in
                        // lastpagekey. For example, LinesStartKey 100, LinesPerPage 10 and
                        // lastpagekey 2 give the range 120 to 129, so position 125 returns the key
                        // for 25. An earlier position returns the stored key only when lastpagekey
                        // is 0; every other case returns "".
                        if (filePos >= this.LinesStartKey + this.LinesPerPage)
                        {
                            int newEnd = this.LinesStartKey + this.LinesPerPage * (this.lastpagekey + 1);
                            int newStart = newEnd - this.LinesPerPage;

                            if (filePos >= newStart && filePos < newEnd)
                            {
                                return this.GetFilePositionKey(filePos - this.LinesStartKey, false);
                            }
                        }
                        else if (this.lastpagekey == 0) { return fileName; }
                    }
                }
                return "";
            }
            else if(key == "readout.tcmd" && this.currentSymbol != null)
            {
                // Gives the symbol's short description using the program's imperial distance
                // setting; when the symbol is null the key falls through to the base.
                return this.currentSymbol.GetDescriptionShort(this.App.PgmSet.DistanceImperial);
            }
            return base.GetData(key);
        }

        #endregion
        //=================================================================================

        #region Command logic helpers

        public override string SetConsoleXMLText(int key)
        {
            // No console text is produced while the large preview is shown.
            if (IsDataTrue("Show.Large.Preview")) { return ""; }
            return base.SetConsoleXMLText(key);
        }
        protected override bool IsRightClickCommand(string id)
        {
            // These are the command names this class passes to SetContextAction; they are reported
            // as right-click commands alongside the base ones.
            if (id == "Save.Tool.Edge.Length" ||
                id == "Save.Tool.File.Name" ||
                id == "Save.Tool.Wear.Left" ||
                id == "Save.Tool.Approach.Angle" ||
                id == "Save.Tool.Wear.Top" ||
                id == "Save.Tool.Orientation" ||
                id == "Save.Tool.Nose.Radius")
            {
                return true;
            }
            return base.IsRightClickCommand(id);
        }
        protected override string ProcessFileCommand(string NextCommand, string fullFilePath)
        {
            string returnCommand = "";
            bool keepFolder = false;
            bool rebuildFolder = true;

            // Without a symbol, no command is handled and the folder logic below is skipped.
            if (this.currentSymbol == null) { return ""; }

            switch (NextCommand)
            {
                case "Save.Tool.Edge.Length":
                    // The entered text in ContextMenuAction02 is converted with NumberValue. The
                    // guide file name uses the value read back from the symbol, not the raw input.
                    this.currentSymbol.SetCutEdgeLength(this.App.PgmSet.NumberValue(this.ContextMenuAction02), this.toolType);
                    this.SaveInputGuideSymbolDistance(this.currentSymbol.GetCutEdgeLength(this.toolType), "");
                    // Every named case sets keepFolder and clearAll, so afterwards the folder is
                    // refreshed in place rather than advanced, even for a new file.
                    keepFolder = this.clearAll = true;
                    this.SaveSymbol();
                    this.SetData("Build.Preview.Bitmap", true);
                    rebuildFolder = true;
                    break;
                case "Save.Tool.Approach.Angle":
                    this.currentSymbol.SetCustomApproach(this.App.PgmSet.NumberValue(this.ContextMenuAction02));
                    this.SaveInputGuideSymbolAngle(this.currentSymbol.GetApproach(), "", "Z ");
                    keepFolder = this.clearAll = true;
                    this.SaveSymbol();
                    this.SetData("Build.Preview.Bitmap", true);
                    rebuildFolder = true;
                    break;
                case "Save.Tool.Nose.Radius":
                    this.currentSymbol.SetNoseRadius(this.App.PgmSet.NumberValue(this.ContextMenuAction02));
                    this.SaveInputGuideSymbolDistance(this.currentSymbol.GetNoseRadius(), "");
                    keepFolder = this.clearAll = true;
                    this.SaveSymbol();
                    this.SetData("Build.Preview.Bitmap", true);
                    rebuildFolder = true;
                    break;
                case "Save.Tool.Orientation":
                    this.currentSymbol.SetOrientation(this.ContextMenuAction02);
                    keepFolder = this.clearAll = true;
                    this.SaveSymbol();
                    this.SetData("Build.Preview.Bitmap", true);
                    rebuildFolder = true;
                    break;
                case "Save.Tool.File.Name":
                    // The new path is built in the folder of the captured path, with ".sym"
                    // appended. The old file is deleted before the save, so an unchanged name is
                    // simply deleted and rewritten at once.
                    this.CurrentToolOrSymbolFileFullPath = Path.GetDirectoryName(this.currentToolSymbolFileSave) +
                                                                Path.DirectorySeparatorChar +
                                                                this.ContextMenuAction02 + ".sym";
                    if (File.Exists(this.currentToolSymbolFileSave)) {File.Delete(this.currentToolSymbolFileSave); }
                    this.SaveSymbol();
                    keepFolder = this.clearAll = true;
                    rebuildFolder = true;
                    break;
                case "Save.Tool.Wear.Left":
                    this.currentSymbol.UpdateFineOffsetX(JaltaRa.StringTools.ToDouble(this.ContextMenuAction02));
                    keepFolder = this.clearAll = true;
                    this.SaveSymbol();
                    rebuildFolder = true;
                    break;
                case "Save.Tool.Wear.Top":
                    this.currentSymbol.UpdateFineOffsetY(JaltaRa.StringTools.ToDouble(this.ContextMenuAction02));
                    keepFolder = this.clearAll = true;
                    this.SaveSymbol();
                    rebuildFolder = true;
                    break;
                default:
                    // Other commands go to the base. rebuildFolder becomes false, so the folder is
                    // toggled back to its last page instead of being refreshed.
                    returnCommand = base.ProcessFileCommand(NextCommand, fullFilePath);
                    rebuildFolder = false;
                    break;
            }
            // Existing files, any named case and a "Menu.600" return stay in the current folder.
            // Only a base-handled command on a new file refreshes and moves to the next folder.
            if (this.isNewFile == false || keepFolder == true || this.MenuReturnCommand == "Menu.600")
            {
                if (rebuildFolder == true)
                {
                    this.PostCommand("Refresh.Folder");
                }
                else
                {
                    this.clearAll = true;
                    this.ToggleFolder(this.lastfolderkey, this.folderMng.GetLastPage(), null);
                }
            }
            else
            {
                this.PostCommand("Refresh.Folder");
                this.PostCommand("Next.Folder");
            }
            return returnCommand;
        }
        protected override bool ProcessFileCommand(string fullFilePath, int index)
        {
            if (this.currentSymbol == null || string.IsNullOrEmpty(fullFilePath) || fullFilePath.Length < 1) { return false; }
            // Any valid pick marks the file as touched, so Close keeps it.
            this.touched = true;
            bool keepFolder = false;
            bool rebuildFolder = true;

            string fileNameNoExt = Path.GetFileNameWithoutExtension(fullFilePath);

            if (this.lastfolderkey == 1)
            {
                // A shape file whose name starts with "Z" sets the "Pick.Custom.Insert" return
                // command and closes without changing the shape here. Other shape files load
                // through UpdateInsertSymbol. Either way the folder-1 slot is cleared and the
                // symbol saved.
                if (fileNameNoExt.Substring(0, 1) == "Z")
                {
                    this.ReturnCommand = "Pick.Custom.Insert";
                    rebuildFolder = false;
                    this.CloseNow = true; 
                }
                else
                {
                    this.UpdateInsertSymbol(fullFilePath);
                }
                this.currentSelectedItemName[this.lastfolderkey - 1] = "";
                this.SaveSymbol();
                this.SetData("Build.Preview.Bitmap", true);
            }
            else if (this.lastfolderkey == 2)
            {
                // A "(" as the third character marks the entry that prompts for a custom approach
                // angle, starting from the current angle. Any other name sets the approach from
                // the file name.
                if (fileNameNoExt.Substring(2, 1) == "(")
                {
                    this.AddPostCommands(new string[] { "SELDAVEX.Keyboard.135" });

                    this.SetContextAction(new string[] 
                        { this.App.PgmSet.DistanceText(this.currentSymbol.GetApproach()), 
                                "Save.Tool.Approach.Angle" });

                    // keepFolder stays true while the prompt is open, so a new file does not
                    // advance before the value comes back.
                    keepFolder = true;
                    rebuildFolder = false;
                }
                else
                {
                    this.currentSymbol.SetApproach(fileNameNoExt);
                    this.currentSelectedItemName[this.lastfolderkey - 1] = "";
                    this.SaveSymbol();
                    this.SetData("Build.Preview.Bitmap", true);
                }
            }
            else if (this.lastfolderkey == 3)
            {
                // The file name is passed to SetVersion. keepFolder stays false, so a new file
                // moves on to the next folder.
                this.currentSymbol.SetVersion(fileNameNoExt);
                this.SaveSymbol();
                this.SetData("Build.Preview.Bitmap", true);
            }
            else if (this.lastfolderkey == 4)
            {
                // A leading "(" opens a prompt for the cut edge length. Other names have their
                // length parsed from the file name and stored using the tool type.
                if (fileNameNoExt.Substring(0, 1) == "(")
                {
                    this.AddPostCommands(new string[] { "SELDAVEX.Keyboard.135" });

                    this.SetContextAction(new string[] 
                        { this.App.PgmSet.DistanceText(this.currentSymbol.GetCutEdgeLength(this.toolType)), 
                                "Save.Tool.Edge.Length" });

                    keepFolder = true;
                    rebuildFolder = false;
                }
                else
                {
                    bool isMetric = false;
                    double value = JaltaRa.StringTools.GetValidLengthFromFileName(fileNameNoExt, ref isMetric);
                    if (isMetric) { value = JaltaRa.UnitConversions.ConvertFromTo(value, JaltaRa.UnitConversions.unit.inch, JaltaRa.UnitConversions.unit.millimetre); }
                    this.currentSymbol.SetCutEdgeLength(value, this.toolType);
                    this.SaveSymbol();
                    this.SetData("Build.Preview.Bitmap", true);
                }
            }
            else if (this.lastfolderkey == 5)
            {
                // Nose radius follows the same pattern as folder 4: a leading "(" prompts for a
                // value, and other names are parsed as lengths.
                if (fileNameNoExt.Substring(0, 1) == "(")
                {
                    this.AddPostCommands(new string[] { "SELDAVEX.Keyboard.135" });

                    this.SetContextAction(new string[] 
                        { this.App.PgmSet.DistanceText(this.currentSymbol.GetNoseRadius()), 
                                "Save.Tool.Nose.Radius" });

                    keepFolder = true;
                    rebuildFolder = false;
                }
                else
                {
                    bool isMetric = false;
                    double value = JaltaRa.StringTools.GetValidLengthFromFileName(fileNameNoExt, ref isMetric);
                    if (isMetric) { value = JaltaRa.UnitConversions.ConvertFromTo(value, JaltaRa.UnitConversions.unit.inch, JaltaRa.UnitConversions.unit.millimetre); }
                    this.currentSymbol.SetNoseRadius(value);
                    this.SaveSymbol();
                    this.SetData("Build.Preview.Bitmap", true);
                }
            }
            else if (this.lastfolderkey == 6)
            {
                // Folder 6 only opens prompts and never changes the symbol directly. Index 1
                // renames the file, and 2 and 3 edit the wear along the two axes; any other index
                // does nothing.
                keepFolder = true;
                rebuildFolder = false;

                switch (index - 1)
                {
                    case 0:
                        this.currentToolSymbolFileSave = this.CurrentToolOrSymbolFileFullPath;
                        this.AddPostCommands(new string[] { "SELDAVEX.Keyboard.105" });

                        this.SetContextAction(new string[] 
                            { Path.GetFileNameWithoutExtension(this.CurrentToolOrSymbolFileFullPath), 
                                "Save.Tool.File.Name" });
                        break;
                    case 1:
                        this.AddPostCommands(new string[] { "SELDAVEX.Keyboard.135" });

                        this.SetContextAction(new string[] 
                            { this.currentSymbol.GetFineOffsetText(
                                CommonSettings.Symbols.LatheAxis.X_Z_Length, this.App.PgmSet.DistanceImperial), 
                                    "Save.Tool.Wear.Left" });
                        break;
                    case 2:
                        this.AddPostCommands(new string[] { "SELDAVEX.Keyboard.135" });

                        this.SetContextAction(new string[] 
                            { this.currentSymbol.GetFineOffsetText(
                                CommonSettings.Symbols.LatheAxis.Y_Diameter, this.App.PgmSet.DistanceImperial), 
                                    "Save.Tool.Wear.Top" });
                        break;
                }
            }
            // For a new file, a direct pick leaves keepFolder false, so the folder is refreshed
            // and the next one opened, stepping through the folders in order. Otherwise a rebuild
            // holds the current page, while prompts reload it unless CloseNow was set by the "Z"
            // shape branch.
            if (this.isNewFile == false || keepFolder == true || this.MenuReturnCommand == "Menu.600")
            {
                if (rebuildFolder == true)
                {
                    this.folderMng.HoldLastPage();
                    this.PostCommand("Refresh.Folder");
                }
                else if (this.CloseNow == false)
                {
                    this.LoadCurrentPage();
                    this.clearAll = false;
                }
            }
            else
            {
                this.PostCommand("Refresh.Folder");
                this.PostCommand("Next.Folder");
            }
            return true;
        }
        private bool IsCurrentOptionSelected(int ix, string fileNameNoExt)
        {
            // Without a symbol or a name, nothing is marked.
            if (this.currentSymbol == null || string.IsNullOrEmpty(fileNameNoExt) || fileNameNoExt.Length < 1)
            {
                return false;
            }
            bool isOK = false;

            if (this.lastfolderkey == 1)
            {
                // A shape entry matches when its first character equals ShapeKey.
                isOK = (this.currentSymbol.ShapeKey == fileNameNoExt.Substring(0, 1));
            }
            else if (this.lastfolderkey == 2)
            {
                // Names starting with "Z" are custom-angle guide files and are compared by angle
                // value. Other names match when their first character equals ApproachKey.
                string test = fileNameNoExt.Substring(0, 1);

                if (test == "Z")
                {
                    isOK = CommonSettings.SymbolLathe.IsFileEqualToAngle(this.currentSymbol.GetApproach(), fileNameNoExt);
                }
                else
                {
                    isOK = (this.currentSymbol.ApproachKey == test);
                }
            }
            else if (this.lastfolderkey == 3)
            {
                // The digits 1 to 4 match the directions N, W, S and E. Any other first character
                // is compared with Version.
                switch (fileNameNoExt.Substring(0, 1))
                {
                    case "1": isOK = (this.currentSymbol.Direction == "N"); break;
                    case "2": isOK = (this.currentSymbol.Direction == "W"); break;
                    case "3": isOK = (this.currentSymbol.Direction == "S"); break;
                    case "4": isOK = (this.currentSymbol.Direction == "E"); break;
                    default : isOK = (this.currentSymbol.Version == fileNameNoExt.Substring(0, 1)); break;
                }
            }
            else if (this.lastfolderkey == 4)
            {
                isOK = CommonSettings.SymbolLathe.IsFileEqualToLength(this.currentSymbol.GetCutEdgeLength(this.toolType), fileNameNoExt);
            }
            else if (this.lastfolderkey == 5)
            {
                isOK = CommonSettings.SymbolLathe.IsFileEqualToLength(this.currentSymbol.GetNoseRadius(), fileNameNoExt);
            }
            // On a match, the entry's position key is stored in the slot for the folder, where
            // GetData "Selection.Current" reads it. A non-match leaves the slot unchanged, and
            // folder 6 never matches.
            if (isOK == true)
            {
                this.currentSelectedItemName[this.lastfolderkey - 1] = this.GetFilePositionKey(ix, true);
                return true;
            }
            return false;
        }
        #endregion
        //=================================================================================

        #region Meta Data

        protected override string[] GetFolderFiles(string path, int id, int page, ref string errorMessage)
        {
            // Only .SYM files are listed. Folders 1 to 3 are filtered against the tool path. For a
            // cut-off tool, folder 4 raises its message once per instance. Every other case
            // returns the list unfiltered.
            string[] fileNames = Utility.GetMatchingFiles(path, new string[] { ".SYM" }, 
                                                            ref errorMessage);
            if (id == 1)
            {
                return CommonSettings.SymbolLathe.GetFilteredShapes(fileNames, this.CurrentToolOrSymbolFileFullPath);
            }
            else if (id == 2)
            {
                return CommonSettings.SymbolLathe.GetFilteredAngles(fileNames, this.CurrentToolOrSymbolFileFullPath);
            }
            else if (id == 3)
            {
                return CommonSettings.SymbolLathe.GetFilteredVersions(fileNames, this.CurrentToolOrSymbolFileFullPath);
            }
            else if (id == 4 && !this.cutedgemessageShown && this.toolType == CommonSettings.SymbolLathe.EditorType.CutoffTool)
            {
                this.SetData("Message", "SELDAVEX.CutOff.Length");
                this.cutedgemessageShown = true;
            }
            return fileNames;
        }
        protected override string GetFileEntryTitle(int pos, string fullPath)
        {
            string fileTitle = Path.GetFileNameWithoutExtension(fullPath);
            CommonSettings.Files.FileExtensionType type = CommonSettings.CStools.GetExtensionType(CommonSettings.CStools.GetExtensionLowered(fullPath));
            string entryTitle = fileTitle;

            // Only symbol files get new titles. Folder-6 titles ignore the file and show the tool
            // name, two wear values and the orientation, and positions past 3 keep the file name.
            // Elsewhere the symbol description is shown with " [X] " for the matching entry;
            // IsCurrentOptionSelected also records that selection as a side effect.
            if (type == CommonSettings.Files.FileExtensionType.Symbol)
            {
                if (this.lastfolderkey == 6)
                {
                    switch (pos)
                    {
                        case 0:
                            entryTitle = Path.GetFileNameWithoutExtension(this.CurrentToolOrSymbolFileFullPath);
                            break;
                        case 1:
                            if (this.currentSymbol != null)
                            {
                                entryTitle = this.TextW + ": " + this.currentSymbol.GetFineOffsetText(CommonSettings.Symbols.LatheAxis.X_Z_Length, this.App.PgmSet.DistanceImperial);
                            }
                            break;
                        case 2:
                            if (this.currentSymbol != null)
                            {
                                entryTitle = this.TextW + ": " + this.currentSymbol.GetFineOffsetText(CommonSettings.Symbols.LatheAxis.Y_Diameter, this.App.PgmSet.DistanceImperial);
                            }
                            break;
                        case 3:
                            if (this.currentSymbol != null)
                            {
                                entryTitle = this.TextO + ": " + this.currentSymbol.Direction;
                            }
                            break;
                    }

                }
                else if (this.IsCurrentOptionSelected(pos, fileTitle))
                {
                    entryTitle = Utility.GetSymbolLatheDescription(fullPath, false, this.App.PgmSet.DistanceImperial) + " [X] ";
                }
                else
                {
                    entryTitle = Utility.GetSymbolLatheDescription(fullPath, false, this.App.PgmSet.DistanceImperial);
                }
            }
            return entryTitle;
        }
        #endregion
    }
}
