/*
 * Finds a drive root to load files from. FindUSB walks every drive reported by DriveInfo and
 * returns the first root that matches the requested path, matches the word usb, or holds a .dxf or
 * .mcd file at its top level. GetValidUSBPath accepts that result only when it exists as a
 * directory. An empty string signals that nothing was found.
 */
using System;
using System.IO;


namespace ResourcesBase
{
    public sealed class Devices
    {

        public static string GetValidUSBPath(string basePath, string folder, string defaultfolder)
        {
            string usbPath = FindUSB(folder);
            if (string.IsNullOrEmpty(usbPath))
            {
                return "";
            }
            // A found root that is not an existing directory is reported the same way as no match:
            // as an empty string.
            if (Directory.Exists(usbPath))
            {
                return usbPath;
            }
            return "";
        }
        public static string FindUSB(string path)
        {
            DriveInfo[] drives = DriveInfo.GetDrives();
            string vol = path;
            string root = path;
            if (!string.IsNullOrEmpty(path))
            {
                // For a path such as D:\Parts the root is D:\, which the drive-root comparison
                // below matches exactly; a null or empty path leaves root unchanged.
                root = Path.GetPathRoot(path);
            }
            foreach (DriveInfo drive in drives)
            {
                // A drive qualifies if it is removable, if its name equals the path ignoring case,
                // or, when the path is usb, whatever its type.
                if (drive.DriveType == DriveType.Removable || string.Compare(drive.Name, path, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(path, "usb", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    vol = drive.RootDirectory.FullName;
                    // An empty path takes the first qualifying drive; usb takes only a root whose
                    // name contains USB_STORAGE.
                    if (string.IsNullOrEmpty(path) || (string.Compare(path, "usb", StringComparison.OrdinalIgnoreCase) == 0 && ContainsIgnoreCase(vol, "USB_STORAGE", StringComparison.OrdinalIgnoreCase)))
                    {
                        return vol;
                    }
                    if (string.Compare(vol, root, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return vol;
                    }
                    if (drive.DriveType == DriveType.Removable && drive.IsReady)
                    {
                        // Only files directly in the root are checked, and the first .dxf or .mcd
                        // file found makes this drive the answer.
                        string[] files = Directory.GetFiles(drive.Name);
                        foreach (string f in files)
                        {
                            if (string.Compare(Path.GetExtension(f), ".dxf", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(Path.GetExtension(f), ".mcd", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                return drive.Name;
                            }
                        }
                    }
                }
           }
            return "";
        }

        public static bool ContainsIgnoreCase(string text, string value, StringComparison stringComparison = StringComparison.OrdinalIgnoreCase)
        {
            return text.IndexOf(value, stringComparison) >= 0;
        }

    }
}
