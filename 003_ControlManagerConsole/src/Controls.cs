/*
 * Static loader that turns embedded resources into console menu graphics in three stages. Names
 * come from Config.LoadEmbeddedMenu in the form "<dll>.<dotted resource path>". LoadSupportFiles
 * passes them to LoadFiles, which copies the streams into a file cache. LoadGraphicsStep2 passes
 * them to LoadMenuImages, which streams them into the ImageList. LoadGraphicsStep3 deserializes
 * the layout XML and has each product-matching ControlLayout render into that same ImageList.
 * Rendering looks up base images by name and skips any layout whose base image it cannot find.
 * ResourcesDGS is an alias of ResourcesBase, so both resource switch cases reach the same
 * PDN_Resources class.
 */
using System;
using System.Text;
using System.Reflection;
using System.IO;
using System.Collections;

using ControlManagerConsole;
using System.Threading;
using ResourcesDGS = ResourcesBase;
using ResourcesBase;
using Base.Files;
using Base.Images;
using Base;
using Base.Drawing;

namespace ControlManagerConsole 
{
    // v2.0 -> initial creation, based on ControlManager v1.0

    //SF - serialised xml file
    //CS - loaded xml

    /// <summary>
    /// Stores all details of how to construct a button from a SF or CS document
    //  Creates a BitmapFile for the Button
    /// The Button is split into parts and contains a Background, with up to 4 Foregrounds (arrows), and a Text label
    /// which can be moved around the BitmapFile
    /// There can be as many buttons as necessary to build the screen available to a user
    /// There can be multiple graphics for each button depending on teh screen configuration, console type and language
    /// All Buttons are created at the start of the SW, this means updates on one screen will cascade to all other appropriate screens
    /// </summary>
    public static class Controls
    {
        public static bool IsImageAndResourceCheckAllowed()
        {
            // True unless PDN_Resources reports that it is empty of all files.
            return ResourcesDGS.PDN_Resources.IsEmptyOfAllFiles == false;
        }

        public static void LoadSupportFiles(
            string assName,
            string product,
            string sourceFile,
            string parentFolder,
            string basePath)
        {
            FileCacheBase fileMgr = Base.Platform.CreateFileCache(basePath, "", "1.0");
            LoadControlFiles(fileMgr, assName, sourceFile, parentFolder, product);
        }

        public static bool LoadGraphicsStep2(
            ImageList imageMgr,
            string assName,
            string product,
            string sourceFile,
            string parentFolder,
            string controlFile,
            ref bool reloadAll,
            string region,
			bool checkResources)
        {
            // step1 Check for resources update.

            if (imageMgr.Length == 0)
            {
                // Images are loaded only into an empty ImageList, so a call made while images are
                // present loads nothing.
                int ImageCount = LoadControlImages(imageMgr, assName, sourceFile, parentFolder, reloadAll, product, region, checkResources);
                // More than ten streamed images (cache misses) switch reloadAll on for the caller.
                // With 11, step 3 then re-renders every layout instead of reusing cached ones;
                // with 10 or fewer, reloadAll keeps its value.
                if (!reloadAll && ImageCount > 10)
                {
                    reloadAll = true;
                }
            }

            // The result is false on every path.
            return false;
        }

        /// <summary>
        /// Renders layouts only, relying on the images that step 2 put into imageMgr.
        /// </summary>
        public static void LoadGraphicsStep3(
            ImageList imageMgr,
            string assName,
            string product,
            string sourceFile,
            string parentFolder,
            string controlFile,
            bool reloadAll,
			bool checkResources)
        // This procedure loads all the relevant layouts for the console depending on which products are loaded
        {
            CreateMenuImages(imageMgr, assName, product, controlFile, reloadAll, checkResources);
        } // LoadControlLayouts()

        public static int LoadControlImages(ImageList imageMgr, 
                    string assName,
                    string sourceFile, 
                    string parentFolder,
                    bool reloadAll,
                    string product,
                    string region,
					bool checkResources)
        {
            // The name list is filtered by product here, unlike in LoadControlFiles.
            ArrayList menuitemlist = Config.LoadEmbeddedMenu(sourceFile, assName, product);
            // An empty menu name makes each image key the bare cleaned resource name.
            int ImageCount = LoadMenuImages(imageMgr, "", menuitemlist, parentFolder, reloadAll, region, checkResources);
            menuitemlist.Clear();
            // Counts only the images streamed from resources, not the ones reused from the cache.
            return ImageCount;
        }

        public static void LoadControlFiles(
            FileCacheBase fileMgr,
            string assName,
            string sourceFile,
            string parentFolder,
            string product)
        {
            // Called without a product, so groups are not filtered by their Product attribute and
            // every active entry is copied.
            ArrayList menuitemlist = Config.LoadEmbeddedMenu(sourceFile, assName);
            LoadFiles(fileMgr, menuitemlist, parentFolder);
            menuitemlist.Clear();
    }

        public static void CreateMenuImages(ImageList imageMgr, string assName, string product, string controlFile, bool reloadAll, bool checkResources)
        {
            // list of resources required to build the ControLLayout
            TransparentAttribute transparentAttr = new TransparentAttribute(0.4f);

            // Collects image names from every layout, whether rendered or not, through
            // ReportResources.
            ArrayList resources = new ArrayList();

            // CreateMenuFromXML -- Starts here
            ControlLayouts layouts = LayoutsLoad(assName, controlFile);

            // For each layout group in the list;
            foreach (ControlLayoutGroup layoutGroup in layouts.LayoutGroups)
            {
                // Shared in order by the layouts of one group. Render adds each layout's items
                // under FullName + "." + n. A layout with a nonzero parentid draws the items whose
                // keys start with its ShortName + "." + parentid. For example, with menuName "M",
                // a layout with id 5 and idsub 1 stores "M.5.1.1", and a later layout with id 5
                // and parentid 1 looks up "M.5.1". Only earlier layouts in the same group can be
                // found this way. SortedList.Add throws if two layouts produce the same key.
                SortedList parentItems = new SortedList();

                // For each menu item;
                foreach (ControlLayout menu in layoutGroup.Layouts)
                {
                    // Layouts for another product are not rendered, but they still report their
                    // resources below.
                    if (menu.IsProductMatching(product))
                    {
                        // set the overall Menu width
                        if (menu.width == 0)
                        {
                            // A zero width or height is taken from the group. Render uses the
                            // layout size only when both values are nonzero; otherwise it uses the
                            // base image size.
                            menu.width = layoutGroup.width;
                        }

                        if (menu.height == 0)
                        {
                            menu.height = layoutGroup.height;
                        }

                        menu.Render(
                                            layoutGroup.menuName,
                                            imageMgr,
                                            transparentAttr,
                                            parentItems,
                                            product,
                                            reloadAll,
                                            checkResources);
                    }
                    // the menu might have previously been redered but
                    // still needs to include its image resources
                    menu.ReportResources(resources, imageMgr);
                }

                // Runs pending platform events and yields the thread for a millisecond after each
                // group.
                Platform.DoEvents();
                Thread.Sleep(1);

                // Cleared so that item keys never carry over into the next group.
                parentItems.Clear();

            } // For each layout group in the list;
        }

        /// <summary>
        /// Copies each listed resource into fileMgr unless the cache already has it, keyed by its
        /// path with '/' turned into the directory separator. A name ending in "*.*" instead copies
        /// every resource found under that folder. Entries whose DLL part is neither "Resources"
        /// nor "ResourcesDGS" copy nothing, because the switches have no default case.
        /// </summary>
        public static void LoadFiles(
            FileCacheBase fileMgr,
            ArrayList files,
            string parentFolder)
        {
            // Procedure used to Load Resources
            // Loads the filenames that reference the Png 
            // Assumes that the Resource is associated to the 
            // parent of the Assembly name + parentFolder (Full Resource path = AssemblyName + "." + parentFolder + "."+ ResourcesFilename
            int count = 0;
            string path;
            string dll;

            foreach (string FName in files)
            {
                if (string.IsNullOrEmpty(FName) != true)
                {
                    try
                    {
                        path = "";
                        dll = "Resources";

                        string resFile = CleanResourceFileNameAndGetDLL(FName, ref dll, 1);

                        string fullResourceName = resFile.Replace('/', '.');

                        if (string.IsNullOrEmpty(resFile) == false)
                        {
                            if (string.IsNullOrEmpty(parentFolder) != true)
                            {
                                fullResourceName = parentFolder + "." + fullResourceName;
                            }

                            // The cache key keeps the folders as separators ("Images\Menu\*.*" on
                            // Windows), while path switches to dots ("Images.Menu.*.*").
                            string key = PathSanitizeKey(resFile);
                            path = FName.Substring(dll.Length + 1).Replace('/', '.');
                            
                            if (IsWildcard(path))
                            {
                                // Removing the trailing "*.*" gives searchPath "Images.Menu." and
                                // skey "Images\Menu\" on Windows.
                                string searchPath = StripWildcard(path);
                                string skey = StripWildcard(key);
                                
                                switch (dll)
                                {
                                    case "Resources":

                                        // Lists the resources under parentFolder + "." +
                                        // searchPath, for example "Graphics.Images.Menu.".
                                        string[] files1 = ResourcesBase.PDN_Resources.GetAllFileNames(parentFolder + "." + searchPath);

                                        foreach (string filepath in files1)
                                        {
                                            // Keeps the part after searchPath, such as "btn.png".
                                            // That part is joined onto skey for the cache and onto
                                            // searchPath for the resource stream.
                                            string fileNameExt = GetFileNameAndExt(filepath, searchPath);
                                            // has file been loaded
                                            if(fileMgr.IsFileAvailable(Path.Combine(skey, fileNameExt)) == false)
                                            {
                                                using (Stream strm = ResourcesBase.PDN_Resources.GetImageStream(parentFolder, searchPath + fileNameExt))
                                                {
                                                    fileMgr.SetFileFromStream(strm, Path.Combine(skey, fileNameExt));
                                                }
                                            }
                                        }
                                        break;
                                    case "ResourcesDGS":

                                        string[] files2 = ResourcesDGS.PDN_Resources.GetAllFileNames(parentFolder + "." + searchPath);

                                        foreach (string filepath in files2)
                                        {
                                            string fileNameExt = GetFileNameAndExt(filepath, searchPath);
                                            // has file been loaded
                                            if (fileMgr.IsFileAvailable(Path.Combine(skey, fileNameExt)) == false)
                                            {
                                                using (Stream strm = ResourcesDGS.PDN_Resources.GetImageStream(parentFolder, searchPath + fileNameExt))
                                                {
                                                    fileMgr.SetFileFromStream(strm, Path.Combine(skey, fileNameExt));
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                //has the file has already been previously loaded and up to date
                                if (fileMgr.IsFileAvailable(key) == false)
                                {
                                    // Non-wildcard entries stream the dotted path, such as
                                    // "Images.Menu.btn.png", and store it under the separator-form
                                    // key.
                                    switch (dll)
                                    {
                                        case "Resources":
                                            using (Stream strm = ResourcesBase.PDN_Resources.GetImageStream(parentFolder, path))
                                            {
                                                fileMgr.SetFileFromStream(strm, key);
                                            }
                                            break;
                                        case "ResourcesDGS":
                                            using (Stream strm = ResourcesDGS.PDN_Resources.GetImageStream(parentFolder, path))
                                            {
                                                fileMgr.SetFileFromStream(strm, key);
                                            }
                                            break;
                                    }
                                }
                            }
                        }                        
                        count++;
                    }
                    catch (Exception e)
                    {
                        // Any failure stops the whole load. Only the message is kept, prefixed
                        // with "Load Control Files: ".
                        throw new Exception("Load Control Files: " + e.Message);
                    }
                }
            }
        }
        
        /// <summary>
        /// True when the trimmed path is longer than three characters and ends in "*.*"; "*.*" on
        /// its own does not count.
        /// </summary>
        private static bool IsWildcard(string path)
        {
            if (String.IsNullOrEmpty(path) == false)
            {
                if (path.Trim().Length > 3)
                {
                    string path1 = path.Trim();

                    if(path1.Substring(path1.Length-3, 3 )=="*.*")
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }

        private static string StripWildcard(string path)
        {
            if (String.IsNullOrEmpty(path) == false)
            {
                if (path.Trim().Length > 3)
                {
                    string path1 = path.Trim();

                    if (path1.Substring(path1.Length - 3, 3) == "*.*")
                    {
                        return path1.Substring(0, path1.Length-3);
                    }
                }
            }
            // Paths that do not end in the wildcard are returned untrimmed.
            return path;
        }

        /// <summary>
        /// Returns the part of path after the first occurrence of parentFolder; an empty
        /// parentFolder matches at index 0 and returns the whole path. Otherwise it returns the
        /// last two dot-separated parts, so "x.y.btn.png" gives "btn.png". Names with fewer than
        /// two dots, or of three characters or less, are returned unchanged.
        /// </summary>
        private static string GetFileNameAndExt(string path, string parentFolder)
        {
            if (String.IsNullOrEmpty(path) == false)
            {
                if (path.Trim().Length > 3)
                {
                    int index = -1;
                    int offset = 0; // x/y.jpg

                    if((index = path.IndexOf(parentFolder))>-1)
                    {
                        offset = parentFolder.Length;
                        return path.Substring(index + offset);                        
                    }

                    int last = -1;
                    int l2last = -1;

                    index = 0;

                    foreach (char item in path)
                    {
                        if (item == '.')
                        {
                            // l2last trails last by one dot, so after the loop it holds the
                            // position of the second-to-last dot.
                            l2last = last;
                            last = index;
                        }
                        index++;
                    }

                    if (l2last != -1)
                    {
                        return path.Substring(l2last + 1);
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Streams each listed image into imageMgr, keyed by its name without the DLL part and
        /// extension and optionally prefixed with menu. If reloadAll is off and the key is already
        /// cached, SetImage reuses the cached image instead. Returns how many names went down the
        /// streaming branch.
        /// </summary>
        public static int LoadMenuImages(
            ImageList imageMgr,
            string menu,
            ArrayList files,
            string parentFolder,
            bool reloadAll,
            string region,
            bool checkResources)
        {
            // Procedure used to Load Resources into a List 
            int count = 0;
            int resourceList = 0;
            string menuImgSrc;
            string imgKey;
            string dll;

            foreach (string FName in files)
            {
                if (string.IsNullOrEmpty(FName) != true)
                {
                    try
                    {
                        menuImgSrc = "";
                        imgKey = "";
                        dll = "Resources";

                        // countToSkip 2 drops the last segment, so "Resources.Images.btn.png"
                        // gives the key "Images.btn".
                        string resFile = CleanResourceFileNameAndGetDLL(FName, ref dll, 2);

                        if (string.IsNullOrEmpty(resFile) == false)
                        {                            
                            if (string.IsNullOrEmpty(menu) != true)
                            {
                                menuImgSrc = menu + "." + resFile;
                            }
                            else
                            {
                                menuImgSrc = resFile;
                            }

                            // has the Image / layout been previously loaded and up to date
                            if ((reloadAll == false) && imageMgr.IsImageInCache(menuImgSrc))
                            {
                                imageMgr.SetImage(menuImgSrc);
                            }
                            else
                            {
                                // With checkResources off, cache misses are skipped and are not
                                // counted.
                                if (checkResources == true)
                                {
                                    // Counted before the switch, so a name with an unrecognised
                                    // DLL part is counted even though nothing is loaded.
                                    resourceList++;
									// The resource itself is read using the full name after
									// "<dll>.", extension included, for example "Images.btn.png".
									imgKey = FName.Substring(dll.Length+1);
                                    switch (dll)
                                    {
                                        case "Resources":
                                            using (Stream strm = ResourcesBase.PDN_Resources.GetImageStream(parentFolder, imgKey))
                                            {
                                                imageMgr.SetImageFromStream(strm, menuImgSrc);
                                            }
                                            break;
                                        case "ResourcesDGS":
                                            // Only this branch passes region to GetImageStream.
                                            using (Stream strm = ResourcesDGS.PDN_Resources.GetImageStream(parentFolder, imgKey, region))
                                            {
                                                imageMgr.SetImageFromStream(strm, menuImgSrc);
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                        count++;
                    }
                    catch (Exception e)
                    {
                        // As in LoadFiles, the first failure ends the loop and only the message is
                        // kept.
                        throw new Exception("Load Control Image: " + e.Message);
                    }
                }
            }
            return resourceList;
        }

        /// <summary>
        /// Sets dll to the text before the first dot and rebuilds the rest from the dot-split
        /// parts. It stops at part number Length - countToSkip, counting from the first part after
        /// dll. A name with no dot yields an empty result, which callers skip; a null name throws.
        /// </summary>
        private static string CleanResourceFileNameAndGetDLL(string datain, ref string dll, int countToSkip)
        {
            string[] filedata = datain.Split('.');
            if(filedata != null && filedata.Length > 0)
            {
                dll = filedata[0];

                // filedata[0] is DLL and NOT end of PngFile - Assume that the last member is the first invalid element
                bool first = true;

                StringBuilder resName = new StringBuilder();
                int lastIndex = filedata.Length - countToSkip;

                int indexCount = 0;
                foreach (string s in filedata)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        resName.Append(s);
                        indexCount++;
                        // Appends a dot after every kept part except the stopping one. With five
                        // parts and countToSkip 2, lastIndex is 3, so three parts after the DLL
                        // are kept and the last part is dropped.
                        if (lastIndex < filedata.Length && indexCount != lastIndex)
                        {
                            resName.Append('.');
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                return resName.ToString();
            }
            return "";
        }
        
        // Layouts/Structure
        public static ControlLayouts LayoutsLoad(string assName, string fileName)
        {
            // Deserializes the whole layout tree from the embedded resource. Any failure is
            // rethrown with the file name and the full exception text.
            try
            {
                //================================================================
                //MCT+DGS = ControlLayouts.xml ControlLayoutsMCTouch.xml
                //================================================================
               return ResourcesBase.ObjectXMLSerializer<ControlLayouts>.LoadStream(Config.GetEmbeddedFile(fileName, assName), SerializedFormat.XML);
            }
            catch (Exception e)
            {
                throw new Exception("LoadXML : " + fileName + " not created." + e.ToString());
            }
        } // LoadXMLData()

        /// <summary>
        /// Replaces each '/' with the platform directory separator and keeps every other character,
        /// so "Images/btn.png" becomes "Images\btn.png" on Windows. A null key throws.
        /// </summary>
        public static String PathSanitizeKey(String key)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < key.Length; i++)
            {
                if (key[i] == '/')
                {
                    builder.Append(Path.DirectorySeparatorChar);
                }
                else
                {
                    builder.Append(key[i]);
                }
            }
            return builder.ToString();
        }
    }
}
