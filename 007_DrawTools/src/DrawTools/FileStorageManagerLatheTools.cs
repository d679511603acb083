/*
 * Lists lathe tool symbol files (.SYM) on paged console screens and handles reference tools
 * specially. A tool counts as a reference tool when its entry text contains "*R". Such tools get
 * an extra image drawn on their line, and an edit or delete on them is sent through the setup menu
 * routes instead of the usual next-command path. Copying a file also updates its lathe
 * reference-tool data. Titles come from the symbol's lathe description in the program's distance
 * units.
 */
using System;
using System.Linq;
using File_MCD;
using CommonSettings;
using System.IO;
using Base.Drawing;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FileStorageManagerLatheTools : FileStorageManager
    {

        public FileStorageManagerLatheTools(string currentSetName, DrawControlManager dcm, ResourcesBase.FileFolderManager ffMng, int lines)
            : base(currentSetName, dcm, ffMng, "", lines)
        {
            this.DrawDownImagePreview = false;
        }


        /// <summary>
        /// Checks whether the entry is a reference tool.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="text"></param>
        private bool IsReferenceTool(string key, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                // With no text given, the entry's absolute index is the count on the page for the
                // key plus full pages before it, less one. For example, 3 + (10 lines × page 2) −
                // 1 = 22.
                int fileIndex = this.GetFilesOnPageCount(key) + (this.LinesPerPage * this.lastpagekey) - 1;
                text = this.GetDynamicConsoleXMLText(fileIndex);
            }
            return text.Contains("*R");
        }
        public override void DrawAdditionalSymbols(Base.Drawing.GraphicsObject g, string key)
        {
            if (this.IsReferenceTool(key, null))
            {
                Base.Images.BitmapObject imgObj = this.imageMng.GetImageObject(this.GetData("ImageKey"));
                if (imgObj != null)
                {
                    // The image is placed at (550, 20) in console units and drawn at its own size,
                    // all scaled by ConsoleScale.
                    DrawingToolsEx.DrawImage(g, imgObj, (int)(550 * this.ConsoleScale.X), (int)(20 * this.ConsoleScale.Y), (int)((float)imgObj.Width * this.ConsoleScale.X), (int)((float)imgObj.Height * this.ConsoleScale.Y), 0, 0, imgObj.Width, imgObj.Height);
                }
            }
        }

        protected override void ProcessFileCommandFinal(string NextCommand, string fullFilePath)
        {
            if (NextCommand == "File.Copy")
            {
                Utility.UpdateLatheReferenceTool(fullFilePath, true);
            }
        }
        protected override string CheckForNewNextCommand(string NextCommand, string fullFilePath, string itemText)
        {
            // For a reference tool, every path except copy or rename with exactly one stacked
            // command returns null.
            if (this.IsReferenceTool("", itemText))
            {
                if (this.nextCommandStack.Count == 1)
                {
                    // Pass command for second page.
                    if ((this.nextCommandStack.Peek() == "File.Copy") || (this.nextCommandStack.Peek() == "File.Rename"))
                    {
                        return base.CheckForNewNextCommand(NextCommand, fullFilePath, itemText);
                    }
                    if ((this.nextCommandStack.Peek() == "File.Edit.Tool") || (this.nextCommandStack.Peek() == "File.Delete"))
                    {
                        // Edit and delete on a reference tool close the list and return to
                        // Menu.901. The Pop takes the command off the stack, so its ".2" form
                        // becomes the route for Menu.901.285.
                        this.SetCloseNow(fullFilePath);
                        this.ReturnCommand = "Menu.901";
                        this.App.Routing.Add("Menu.901.283", "Menu.152");
                        this.App.Routing.Add("Menu.901.285", this.nextCommandStack.Pop() + ".2");
                        this.App.Routing.AddReturn("Menu.154", "Menu.152");
                        this.App.Routing.Add("Menu.152.154", "Menu.201");
                        this.App.Routing.Add("Menu.152.154.B", "Menu.201");
                        this.App.Routing.Lock("Menu.152");
                        return null;

                    }
                }
                return null;
            }
            return base.CheckForNewNextCommand(NextCommand, fullFilePath, itemText);
        }
        protected override string[] GetFolderFiles(string path, int id, int page, ref string errorMessage)
        {
            string[] fpath = Utility.GetMatchingFiles(path, new string[] { ".SYM" }, ref errorMessage);
            if (fpath != null)
            {
                for (int i = 0; i < fpath.Length; i++)
                {
                    // The default symbol is blanked rather than removed, so the array keeps its
                    // length and other files keep their positions.
                    if (string.Compare(MC_Constants.DEFAULT_SYMBOL_NAME, System.IO.Path.GetFileName(fpath[i]), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        fpath[i] = "";
                    }
                }
            }
            return fpath;
        }

        protected override string GetFileEntryTitle(int pos, string fullPath)
        {

            string name = System.IO.Path.GetFileNameWithoutExtension(fullPath);
            CommonSettings.Files.FileExtensionType type = CommonSettings.CStools.GetExtensionType(CommonSettings.CStools.GetExtensionLowered(fullPath));
            string entryName = name;
            if (type == CommonSettings.Files.FileExtensionType.Symbol)
            {
                // Only symbol files get the lathe description, and other types show the bare file
                // name.
                entryName = Utility.GetSymbolLatheDescription(fullPath, false, this.App.PgmSet.DistanceImperial);
            }
            return entryName;
        }
    }
}
