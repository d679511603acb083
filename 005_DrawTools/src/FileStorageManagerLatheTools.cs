/*
 * Lists lathe tool symbol (.SYM) files and marks reference tools, whose console text contains
 * "*R", with an extra image. Editing or deleting a reference tool is routed through menu 901 and
 * on to 152 instead of running directly, while copy and rename go through the base handling. After
 * a copy, the copied file is updated as a lathe reference tool. Titles come from each symbol's own
 * description in the configured distance units.
 */
using Base.Drawing;
using Base.Events;
using CADBaseObjects;
using CADEntityObjects;
using CADImages;
using CommonSettings;
using ControlManagerConsole;
using ResourcesBase;
using JaltaRa;
using System;
using System.IO;

namespace DrawTools
{
    public class FileStorageManagerLatheTools : FileStorageManager
    {
        public FileStorageManagerLatheTools(string currentSetName, DrawControlManager dcm, FileFolderManager ffMng, int lines)
            : base(currentSetName, dcm, ffMng, "", lines)
        {
            this.DrawDownImagePreview = false;
        }

        private bool IsReferenceTool(string key, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                // With no text given, the item is found by index: for example, 3 files on the
                // page, 12 lines per page and lastpagekey 2 give 3 + 24 - 1 = 26.
                int itemid = GetFilesOnPageCount(key) + LinesPerPage * lastpagekey - 1;
                text = GetDynamicConsoleXMLText(itemid);

            }
            // Any occurrence of "*R" in the text counts.
            return text.Contains("*R");
        }

        public override void DrawAdditionalSymbols(GraphicsObject g, string key)
        {
            if (IsReferenceTool(key,null))
            {
                Base.Images.BitmapObject imgOther = imageMng.GetImageObject(GetData("ImageKey"));
                if (imgOther != null)
                {
                    // Placed at (550, 20) in console units, with position and size both scaled by
                    // ConsoleScale.
                    DrawingToolsEx.DrawImage(g, imgOther, (int)(550 * ConsoleScale.X), (int)(20 * ConsoleScale.Y), (int)(imgOther.Width * ConsoleScale.X), (int)(imgOther.Height * ConsoleScale.Y), 0, 0, imgOther.Width, imgOther.Height);
                }
                return;
            }
        }

        protected override void ProcessFileCommandFinal(string NextCommand, string fullFilePath)
        {

            // Only a copy triggers the update; other commands leave the file as it is.
            if (NextCommand == "File.Copy")
                Utility.UpdateLatheReferenceTool(fullFilePath, true);

        }

        protected override string CheckForNewNextCommand(string NextCommand, string fullFilePath, string itemText)
        {
            // When itemText is empty, IsReferenceTool falls back to the index lookup with an empty
            // key.
            if (IsReferenceTool(string.Empty, itemText))
            {
                // Only a single pending command is handled; with none or several, a reference tool
                // gets no next command.
                if (nextCommandStack.Count == 1)
                {
                    if (nextCommandStack.Peek() == "File.Copy" || nextCommandStack.Peek() == "File.Rename")
                        return base.CheckForNewNextCommand(NextCommand, fullFilePath, itemText);
                    else if (nextCommandStack.Peek() == "File.Edit.Tool" || nextCommandStack.Peek() == "File.Delete")
                    {
                        // Pop removes the pending command, and ".2" is appended to it for the
                        // route target, so "File.Delete" routes 285 to "File.Delete.2"; Menu.152
                        // is then locked and null means no next command.
                        SetCloseNow(fullFilePath);
                        ReturnCommand = "Menu.901";
                        App.Routing.Add("Menu.901.283", "Menu.152");
                        App.Routing.Add("Menu.901.285", nextCommandStack.Pop() + ".2");
                        App.Routing.AddReturn("Menu.154", "Menu.152");
                        App.Routing.Add("Menu.152.154", "Menu.201");
                        App.Routing.Add("Menu.152.154.B", "Menu.201");
                        App.Routing.Lock("Menu.152");
                        return null;
                    }
                }
                return null;
            }

            return base.CheckForNewNextCommand(NextCommand, fullFilePath, itemText);
        }
        protected override string[] GetFolderFiles(string path, int id, int page, ref string errorMessage)
        {
            string[] files = Utility.GetMatchingFiles(path, new string[] { ".SYM" }, ref errorMessage);
            // remove the default symbol file
            if (files != null)
            {
                for (int i = 0; i < files.Length; i++)
                {
                    // The default file is blanked instead of removed, so the array keeps its
                    // length and positions and callers see an empty string in its slot.
                    if (string.Compare(File_MCD.MC_Constants.DEFAULT_SYMBOL_NAME, Path.GetFileName(files[i]), StringComparison.OrdinalIgnoreCase) == 0)
                        files[i] = "";
                }
            }
            return files;
        }
        protected override string GetFileEntryTitle(int pos, string fullPath)
        {
            string name = Path.GetFileNameWithoutExtension(fullPath);
            Files.FileExtensionType fe = fullPath.GetExtensionLowered().GetExtensionType();
            string description = name;
            if (fe == Files.FileExtensionType.SymbolLathe)
                description = Utility.GetSymbolLatheDescription(fullPath, false, App.PgmSet.DistanceImperial);

            return description;
        }
    }
}
