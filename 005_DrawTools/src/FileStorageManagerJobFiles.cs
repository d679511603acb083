/*
 * Lists job files in the file browser with 12 lines per page, using a separate image preview
 * instead of the drop-down one. The folder listing uses the read file types, plus the backup types
 * when showAll is set, and entry titles add the file type for some formats.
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
using System.IO;

namespace DrawTools
{
    public class FileStorageManagerJobFiles : FileStorageManager
    {
        public FileStorageManagerJobFiles(string currentSetName, DrawControlManager dcm, FileFolderManager ffMng)
            : base(currentSetName, dcm, ffMng, "", 12)
        {
            this.DrawDownImagePreview = false;
            this.DrawSeperateImagePreview = true;
        }
        protected override string[] GetFolderFiles(string path, int id, int page, ref string errorMessage)
        {
            string[] types = showAll ? CSconstants.FileTypesReadPlusBackup : CSconstants.FileTypesRead;
            string[] files = Utility.GetMatchingFiles(path, types, ref errorMessage);
            return files;
        }
        /// <summary>
        /// For example, "part.dxf" shows as "part (dxf)", a heat exchange file shows its lowered
        /// extension in brackets, and other types show only the name.
        /// </summary>
        protected virtual string GetFileEntryTitle(string fullPath)
        {
            string name = Path.GetFileNameWithoutExtension(fullPath);
            string ext = fullPath.GetExtensionLowered();
            Files.FileExtensionType fe = ext.GetExtensionType();
            string description = name;

            switch (fe)
            {
                case Files.FileExtensionType.Dxf:
                    description = name + " (dxf)";
                    break;
                case Files.FileExtensionType.HeatExchange:
                    description = name + " (" + ext + ")";
                    break;
            }
            return description;
        }
    }
}
