/*
 * Lists job files for the file manager at 12 lines per page and with a separate preview image
 * instead of the drop-down preview. Files are matched against the read file types, or against
 * those types plus backups when the base showAll flag is set. An entry's title is the bare file
 * name, with the type added in brackets for DXF and image files.
 */
using System.IO;
using File_MCD;
using CommonSettings;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FileStorageManagerJobFiles : FileStorageManager
    {
        public FileStorageManagerJobFiles(string currentSetName, DrawControlManager dcm, ResourcesBase.FileFolderManager ffMng)
            : base(currentSetName, dcm, ffMng, "", 12)
        {
            this.DrawDownImagePreview = false;
            DrawSeperateImagePreview = true;
        }
        protected override string[] GetFolderFiles(string path, int id, int page, ref string errorMessage)
        {
            // The backup types are included only while showAll is set, so backup files stay out of
            // the normal listing.
            string[] filters = this.showAll ? CommonSettings.CSconstants.FileTypesReadPlusBackup : CommonSettings.CSconstants.FileTypesRead;
            return Utility.GetMatchingFiles(path, filters, ref errorMessage);
        }
        protected virtual string GetFileEntryTitle(string fullPath)
        {
            string orig = System.IO.Path.GetFileNameWithoutExtension(fullPath);
            string ext = CommonSettings.CStools.GetExtensionLowered(fullPath);
            CommonSettings.Files.FileExtensionType type = CommonSettings.CStools.GetExtensionType(ext);
            // Types other than DXF and image keep the plain file name without extension.
            string show = orig;
            switch (type)
            {
                case (CommonSettings.Files.FileExtensionType.DXF):
                {
                    show = orig + " (dxf)";
                }
                    break;
                case (CommonSettings.Files.FileExtensionType.Image):
                    {
                        show =  orig + " ("+ext+")";
                    }
                break;
            }
            return show;
        }
    }

    
}
