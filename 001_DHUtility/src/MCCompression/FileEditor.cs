/*
 * Edits text files line by line and packs image folders into encoded data files. In editing mode,
 * Initial or GetLines loads a file into allLinesList, GetLineIndex finds the first line containing
 * a tag, the Update methods replace whole lines (optionally as a <value> element), and SaveFile
 * writes the list back in code page 1252. In creating mode, the constructor opens a new file, and
 * WriteHeaderGraphics, then any number of WriteDataGraphic calls, then Close must run in that
 * order. BuildGraphics scans the loaded lines for image entries and writes one creating-mode file
 * per image folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Collections;

namespace MCCompression
{
    public class FileEditor : IDisposable
    {
        internal static string FILE_XML = @"valronia//PDN_Strings//Strings.resx";
        internal static string FILE_XML_AND1 = @"meltadex//PDN_Strings//Strings.resx";
        internal static string FILE_XML_AND2 = @"meltadex//PDN_Resources//Strings//Strings.xml";

        internal static string FILE_RESOURCES_CODE = @"meltadex//PDN_Resources_DGS//PDNResourcesDGS.cs";
        internal static string FILE_RESOURCES_GRAPHICS1 = @"meltadex//PDN_Resources_DGS//ResourcesDGS.csproj";
        internal static string FILE_RESOURCES_GRAPHICS2 = @"meltadex//PDN_Resources_DGS//ResourcesDGSAnd.csproj";
        internal static string FILE_DRAWTOOLS_AND = @"meltadex//MCDrawTools//MCDrawToolsAnd.csproj";

        internal static string FILE_APP_CONSTANTS = @"valronia//CommonSettings//ApplicationConstants.cs";
        internal static string FILE_ASS = @"valronia//mcdrawtoolswindows//baseassemblyinfo.cs";
        internal static string FILE_ISS_V07_IN = @"valronia-distributable//valronia_Builds//Install_Demo_V70_64_TEMPLATE.iss";
        internal static string FILE_ISS_V07_OUT = @"valronia-distributable//valronia_Builds//Install_Demo_V70_64_PROD_01.iss";
        internal static string FILE_BAT_WEB = @"C://Users//builder//Dropbox//Team Share//MeltaDex Builds V01//A2-Deploy-Mainline.bat";

        internal static string PATH_BASE_1 = @"c:\users\builder\onedrive\documents\visual studio\repos";
        internal static string PATH_BASE_2 = @"c:\D_Drive\VS2\valroNiaV6";
        internal static string GRAPHICS_SUB_PATH = @"meltadex\PDN_Resources_DGS\BridevioV01Images";
        internal static string GRAPHICS_TARGET_SUB_PATH = @"valronia-distributable\MeltaDex_Builds\Graphics\";
        internal static string GRAPHICS_VERSION = "V1_";

        /// <summary>
        /// GetLineIndex matches these tags with Contains, so the quotes in the two build tags are
        /// part of the text searched for.
        /// </summary>
        internal static string SEARCH_TAG_BUILD = @"""Application.ProductName.Build""";
        internal static string SEARCH_TAG_BUILD_DATE_US = @"""Application.ProductName.Build.Date.US""";
        internal static string SEARCH_TAG_TIME_BOMB_DATE = @"public const String InstallDate";
        internal static string SEARCH_TAG_ASS_1 = @"[assembly: AssemblyVersion(";
        internal static string SEARCH_TAG_ASS_2 = @"[assembly: AssemblyFileVersion(";
        internal static string SEARCH_TAG_DGS = @"<DefineConstants>DGS";
        internal static string SEARCH_TAG_RESOURCES_1 = @"public static bool IsEmptyOfAllFiles =";
        internal static string SEARCH_TAG_RESOURCES_2_EMBED = @"EmbeddedResource";
        internal static string SEARCH_TAG_RESOURCES_2_NONE = @"None";
        internal static string SEARCH_TAG_RESOURCES_IMAGE = @"BridevioV01Images";
        internal static string SEARCH_TAG_WEB_NAME = @"set tbuild=";
        internal static string SEARCH_TAG_WEB_TYPE = @"set ttarget=";

        internal static string SEARCH_INLINE_LOCAL_BASE = @"%localpath%";
        internal static string SEARCH_INLINE_BUILD = @"%build%";
        internal static string SEARCH_INLINE_VERSION = @"%version%";
        internal static string SEARCH_MONTH_YEAR = @"%monthyear%";

        /// <summary>
        /// Returns five of the relative paths; the other paths above are not included.
        /// </summary>
        public static string[] GetAllFiles()
        {
            return new string[] { FILE_XML, FILE_APP_CONSTANTS, FILE_ASS, FILE_ISS_V07_IN, FILE_ISS_V07_OUT };
        }
        /// <summary>
        /// Returns seven entries: the five search tags, a single space, and the four placeholder
        /// tokens joined by spaces.
        /// </summary>
        public static string[] GetAllKeys()
        {
            return new string[] { SEARCH_TAG_BUILD, SEARCH_TAG_BUILD_DATE_US, SEARCH_TAG_TIME_BOMB_DATE, SEARCH_TAG_ASS_1, SEARCH_TAG_ASS_2, " ",
                SEARCH_INLINE_LOCAL_BASE + " " + SEARCH_INLINE_BUILD + " "+ SEARCH_INLINE_VERSION + " " + SEARCH_MONTH_YEAR  };
        }


        #region Attributes
        /// <summary>
        /// targetPath is read by GetLines and written by SaveFile when no other path is given;
        /// targetTask appears only in the message shown by Initial.
        /// </summary>
        internal string targetPath;
        internal string targetTask;
        internal bool createXml = false;

        /// <summary>
        /// This is the working copy of the file: the Update methods change entries here by index,
        /// and SaveFile writes them back one per line.
        /// </summary>
        internal List<string> allLinesList = new List<string>();

        internal System.Text.Encoding currentEncoding;

        #endregion

        #region Overrides

        /// <summary>
        /// These are opened only in creating mode and stay null otherwise, so WriteString works
        /// only when createXml is true.
        /// </summary>
        Stream stream = null;
        BinaryWriter wtr = null;

        /// <summary>
        /// if create XML then write standard header
        /// </summary>
        /// <param name="path"></param>
        /// <param name="task"></param>
        /// <param name="createXML"></param>
        public FileEditor(string path, string task, bool createXML = false)
        {
            createXml = createXML;
            targetPath = path;
            targetTask = task;
            if (createXml)
            {
                // Any existing file at path is removed first, so the output always starts empty.
                if (File.Exists(path)) File.Delete(path);
                stream = File.Open(path, FileMode.Create);  // This is what File.WriteAllText does internally ... but does not give you access to binary data
                // The writer's ASCII setting does not affect the output, because WriteString
                // passes bytes already encoded as UTF-8, which BinaryWriter writes unchanged.
                wtr = new BinaryWriter(stream, System.Text.Encoding.ASCII);
            }
        }
        /// <summary>
        /// Writes the closing tags for the two elements opened by WriteHeaderGraphics, then closes
        /// the writer and the stream; it does nothing outside creating mode. Calling it without a
        /// header leaves unmatched closing tags.
        /// </summary>
        public void Close()
        {
            if (createXml)
            {
                WriteString("</GraphicData>\n");
                WriteString("</Graphics>");
                wtr.Close();
                stream.Close();
            }
        }
        /// <summary>
        /// Opens the Graphics and GraphicData elements that Close later ends, so it must be the
        /// first write after construction.
        /// </summary>
        public void WriteHeaderGraphics(string key, string ver)
        {
            WriteString("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
            WriteString("<Graphics xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n");
            WriteString("<Version>" + ver + "</Version>\n");
            WriteString("<Key>" + key + "</Key>\n");
            WriteString("<GraphicData>\n");
        }
        /// <summary>
        /// Writes one Graphic element with the data on its own line; the attribute values are
        /// inserted exactly as given.
        /// </summary>
        public void WriteDataGraphic(string data, string path, string name, string size, string format = "binaryX")
        {
            WriteString("<Graphic path=\"" + path + "\" name=\"" + name + "\" format=\"" + format + "\" size=\"" + size +"\">\n");
            WriteString(data + "\n");
            WriteString("</Graphic>\n");
        }
        /// <summary>
        /// Writes the UTF-8 bytes with no length prefix, unlike BinaryWriter.Write(string).
        /// </summary>
        private void WriteString(string data)
        {
            Byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
            wtr.Write(bytes);
        }
        /// <summary>
        /// This method is empty, so a using block neither writes the closing tags nor releases the
        /// stream; Close must be called explicitly.
        /// </summary>
        public void Dispose()
        {

        }
        /// <summary>
        /// If the file exists, will you allowed to use it
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            return File.Exists(targetPath);
        }
        /// <summary>
        /// Retunrs the path as a string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return targetPath;
        }
        /// <summary>
        /// check for the file and loads in lines from it ready for writing back
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public bool Initial(string parent)
        {
            // On a missing file, shows a message box captioned with parent and leaves allLinesList
            // unchanged.
            if (!IsValid())
            {
                MessageBox.Show(targetTask + "not found ! " + ToString(), parent);
                return false;
            }
            else
            {
                GetLines();
                return true;
            }
        }
        /// <summary>
        /// Loads in lines from the targetPath location
        /// </summary>
        public void GetLines()
        {
            // Appends to allLinesList without clearing it, so loading twice repeats every line; a
            // missing file leaves the list as it was.
            if (File.Exists(targetPath))
            {
                using (var reader = new System.IO.StreamReader(targetPath, true))
                {
                    // The reader is opened only to capture its encoding; the lines themselves are
                    // always read as code page 1252.
                    currentEncoding = reader.CurrentEncoding;
                }
                foreach (string str in File.ReadLines(targetPath, System.Text.Encoding.GetEncoding(1252)))
                {
                    allLinesList.Add(str);
                }
            }
        }
        /// <summary>
        /// USed to get internal content from certain XML lines
        /// </summary>
        /// <param name="ix"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public string GetLineContent(int ix, bool data = true)
        {
            // ix must be a valid index. With data true, returns the text between the first <value>
            // and the first </value>: "    <value>1234</value>" gives "1234", 7 being the length
            // of "<value>". Lines without <value>, or calls with data false, return the whole
            // line. A line that holds <value> must also hold </value> after it.
            var str = allLinesList[ix];
            if (data && str.Contains("<value>"))
            {
                var ix1 = str.IndexOf("<value>");
                var ix2 = str.IndexOf("</value>");
                return str.Substring(ix1 + 7, ix2 - (ix1 + 7));
            }
            else return str;
        }
        /// <summary>
        /// for a given keyword, find the LINE number (NOT chars)
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int GetLineIndex(string data)
        {
            // Returns the zero-based index of the first line that contains data as a
            // case-sensitive substring, or -1 if none does; empty lines are counted but never
            // matched.
            int i = 0;
            foreach (string str in allLinesList)
            {
                if (string.IsNullOrEmpty(str))
                {
                    i++;
                }
                else
                {
                    if (str.Contains(data))
                    {
                        return i;
                    }
                    i++;
                }
            }
            return -1;
        }
        /// <summary>
        /// returns a default file path if the new fie path is null
        /// </summary>
        /// <param name="newPath"></param>
        public void SaveFile(string newPath = null)
        {
            string writePath = targetPath;
            if (!string.IsNullOrEmpty(newPath)) writePath = newPath;
            // The output always uses code page 1252 and overwrites the file, and each list entry
            // becomes one line ending with the writer's newline.
            currentEncoding = System.Text.Encoding.GetEncoding(1252);
            using (StreamWriter writer = new StreamWriter(writePath, false, currentEncoding))
            {
                foreach (string str in allLinesList)
                {
                    writer.WriteLine(str);
                }
                writer.Flush();
                writer.Close();
            }
        }

        internal void UpdateWebType(string type)
        {
            // Only the first matching line is replaced, and the whole line becomes the tag
            // followed by type; if no line matches, nothing changes.
            int ix = GetLineIndex(SEARCH_TAG_WEB_TYPE);
            if (ix > -1) UpdateLine(ix, SEARCH_TAG_WEB_TYPE + type, false);
        }
        internal void UpdateWebFilename(bool updateVersion, DateTime today)
        {
            int ix = GetLineIndex(SEARCH_TAG_WEB_NAME);
            // Builds yy-ddd-hh followed by U or F, using years since 2000 in two digits, day of
            // year in three and hour in two. For example, day 45 at hour 9 with updateVersion
            // false ends in "-045-09F".
            string filename = $"{today.Year - 2000:00}-{today.DayOfYear:000}-{today.Hour:00}{(updateVersion ? "U" : "F")}";
            if (ix > -1) UpdateLine(ix, SEARCH_TAG_WEB_NAME + filename, false);
        }
        internal void UpdateDGSResources_1(bool updateVersion)
        {
            int ix = GetLineIndex(SEARCH_TAG_RESOURCES_1);
            // Rewrites the matched line as the tag followed by " true;" or " false;", dropping
            // whatever followed the tag before.
            if (ix > -1) UpdateLine(ix, SEARCH_TAG_RESOURCES_1 + (updateVersion?" true;":" false;"), false);
        }
        /// <summary>
        /// for a given keyword, modify all the lines NOT chars
        /// </summary>
        /// <param name="updateVersion"></param>
        internal void UpdateDGSResources_2(bool updateVersion)
        {
            // Only self-closing lines that mention the image tag are changed. With updateVersion
            // false, the first "None" becomes "EmbeddedResource"; with true, the reverse happens.
            // Lines already in the wanted state are left alone.
            for (int i = 0; i < allLinesList.Count; i++)
            {
                string str = allLinesList[i];
                if (str.Contains(SEARCH_TAG_RESOURCES_IMAGE) && str.Contains("/>"))
                {
                    if ((!updateVersion) && (str.Contains(SEARCH_TAG_RESOURCES_2_NONE)))
                    {
                        str = GetModifiedString(str, SEARCH_TAG_RESOURCES_2_NONE, SEARCH_TAG_RESOURCES_2_EMBED);
                        allLinesList[i] = str;
                    }
                    else if ((updateVersion) && (str.Contains(SEARCH_TAG_RESOURCES_2_EMBED)))
                    {
                        str = GetModifiedString(str, SEARCH_TAG_RESOURCES_2_EMBED, SEARCH_TAG_RESOURCES_2_NONE);
                        allLinesList[i] = str;
                    }
                }
            }
        }


        /// <summary>
        /// for a given keyword, modify all the lines NOT chars
        /// </summary>
        /// <param name="mill"></param>
        /// <param name="lathe"></param>
        internal void UpdateDGSBuild(bool mill, bool lathe)
        {
            // Every matching line is replaced whole with a four-space indent, the tag and one
            // symbol. mill takes priority over lathe, and CUT is used when both are false, so mill
            // false with lathe true gives "    <DefineConstants>DGS LATHE</DefineConstants>". Any
            // other constants on that line are lost.
            for (int i = 0; i < allLinesList.Count; i++)
            {
                string str = allLinesList[i];
                if (str.Contains(SEARCH_TAG_DGS))
                {
                    str = "    " + SEARCH_TAG_DGS + (mill?" MILL": lathe ? " LATHE" :" CUT")+ "</DefineConstants>";
                    allLinesList[i] = str;
                }
            }
        }
        /// <summary>
        /// Update a number of date strings individually
        /// </summary>
        /// <param name="build"></param>
        /// <param name="buildToday"></param>
        /// <param name="today"></param>
        internal void UpdateStrings(string build, bool buildToday, DateTime today)
        {
            // The tag line names the entry and the line after it is replaced with the <value>
            // element, so the value must sit on the very next line and the tag line must not be
            // the last one.
            int ix = GetLineIndex(SEARCH_TAG_BUILD);
            if (ix > -1) UpdateLine(ix + 1, build, true);
            if (buildToday)
            {
                ix = GetLineIndex(SEARCH_TAG_BUILD_DATE_US);
                if (ix > -1) UpdateUSDateLine(ix + 1, today);
            }
        }
        /// <summary>
        /// Format for dates
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="today"></param>
        internal void UpdateUSDateLine(int v1, DateTime today)
        {
            // Writes MM/dd/yyyy HH:00 with the minutes always 00; for example, Month 3, Day 7 and
            // Hour 9 give "03/07/", the four-digit year, then " 09:00".
            UpdateLine(v1, $"{today.Month:00}/{today.Day:00}/{today.Year:0000} {today.Hour:00}:00", true);
        }
        /// <summary>
        /// NOT USED
        /// </summary>
        /// <param name="v1"></param>
        internal void UpdateTimeBombDateLine(int v1)
        {
            // Unlike the other updaters, it takes the date from DateTime.Now instead of a
            // parameter and writes the whole declaration as a raw line.
            UpdateLine(v1, $"public const String InstallDate = \"{DateTime.Now.Month:00}/{DateTime.Now.Day:00}/{DateTime.Now.Year:0000}\"; // Generic format (US or AUS) ", false);
        }
        /// <summary>
        /// For a given keyword, dynamically create a build string to add into an assembly
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="version"></param>
        /// <param name="build"></param>
        /// <param name="num"></param>
        internal void UpdateAssembly(int v1, int version, string build, int num = 1)
        {
            if (num == 1) UpdateLine(v1, $"[assembly: AssemblyVersion(\"{version}.0.00.{build:000}\")]", false);
            else UpdateLine(v1, $"[assembly: AssemblyFileVersion(\"{version}.0.00.{build:000}\")]", false);

        }
        /// <summary>
        /// replace the first keyword in a string with the new value
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        internal static string GetModifiedString(string data, string key, string newValue)
        {
            // Replaces only the first occurrence of key: "a None b" with key "None" and newValue
            // "X" gives "a X b". Data without key is returned unchanged.
            if (data.Contains(key))
            {
                int ixkey = data.IndexOf(key);
                if (ixkey == 0) return newValue + data.Substring(key.Length);
                else
                {
                    string pre = data.Substring(0, ixkey);
                    return pre + newValue + data.Substring(ixkey + key.Length);
                }
            }
            else return data;
        }

        /// <summary>
        /// Update a LINE with a new string
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        internal void UpdateLine(int v1, string v2, bool valueNow = true)
        {
            // Replaces the entire line. With valueNow true, the new text is wrapped in a <value>
            // element indented by four spaces, which discards the old line's own indentation and
            // content. v1 must be a valid index.
            if (valueNow)
            {
                allLinesList[v1] = "    <value>" + v2 + "</value>";
            }
            else
                allLinesList[v1] = v2;
        }
        /// <summary>
        /// This build the image dependancies for a given project
        /// </summary>
        /// <param name="path"> the project root unnecessary</param>
        /// <param name="files"> the keys flags for images returned</param>
        internal void BuildGraphics(string path, Dictionary<int, string[]> files)
        {
            #region Get Image Folder List
            string focus = GetFolderFromPath("BridevioV01Images\\MainMenuButtons\\Common\\ButtonStandby.png", false);

            int total = 0;
            string wasThere = "";
            // hashKey is passed to Encrypt for every file in every output.
            string hashKey = Resources.SpecialText.GetHiddenKey();
            // Keyed by the hash of each image folder, so each folder is collected once and the
            // folders are processed in key order; each value is the folder's full directory under
            // path.
            SortedList<string, string> allFolders = new SortedList<string, string>();
            for (int i = 0; i < allLinesList.Count; i++)
            {
                string str = allLinesList[i];
                string folder = "";
                wasThere = "";
                bool imageFlag = str.Contains(SEARCH_TAG_RESOURCES_IMAGE);
                // Only self-closing entries that name the image tag count; an entry whose path
                // after the tag is \Menu\Common\a.png gives the folder "Menu\Common".
                if (imageFlag && (str.Contains("/>")))
                 {
                    imageFlag = false;

                    folder = GetFolderFromPath(str, false);
                    string hash = Resources.SpecialText.CreateHash(folder);
                    // A folder seen before sets wasThere and clears imageFlag, so files gets one
                    // entry per distinct folder, numbered from 0 by total. Lines without the tag
                    // set folder to the line itself but are never recorded.
                    if (!allFolders.ContainsKey(hash))
                    {

                        allFolders.Add(hash, path + GRAPHICS_SUB_PATH + Path.DirectorySeparatorChar + folder);
                        imageFlag = true;
                    }
                    else
                    {
                        wasThere = "Have It";
                    }
                }
                else folder = allLinesList[i];
                if (imageFlag)
                {
                    // files must not already hold keys 0, 1, 2 and so on, because Dictionary.Add
                    // throws on a duplicate key. Each entry holds the folder, "hit", an empty
                    // wasThere, its number, two "a" strings and the source line.
                    files.Add(total, new string[] { folder, imageFlag ? "hit" : "miss", wasThere, total.ToString(), "a", "a", str });
                    total++;

                }
            }
            #endregion
            #region Go through each folder that is needed
            int folders = 0;
            foreach (string k in allFolders.Keys)
            {
                string dirpath = allFolders[k];

                int filesInFolder = 0;
                // Directory.GetFiles lists only the folder's top-level files and throws if the
                // folder does not exist.
                string[] lines = System.IO.Directory.GetFiles(dirpath);
                string targetPath = "";
                // Only create a file if folder has at least one file
                foreach (string line in lines)
                {
                    if (Directory.Exists(line)) continue;
                    filesInFolder++;
                }

                if (filesInFolder > 0)
                {
                    folders++;
                    // The output is named after the folder hash rather than the folder name (V1_,
                    // the hash, then .dat), and the same hash is written as the header Key.
                    targetPath = path + GRAPHICS_TARGET_SUB_PATH + @"\" + GRAPHICS_VERSION + k + ".dat";
                    // A second FileEditor in creating mode writes this folder's file, replacing
                    // any earlier file at targetPath.
                    using (FileEditor save = new FileEditor(targetPath, "NEW Graphics", true))
                    {
                        save.WriteHeaderGraphics(k, GRAPHICS_VERSION);
                        foreach (string line in lines)
                        {
                            if (Directory.Exists(line)) continue;
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(line);
                            using (System.IO.StreamReader file = new System.IO.StreamReader(line))
                            {
                                using (var reader = new BinaryReader(file.BaseStream))
                                {
                                    // Each file is read whole with its length cast to int; the
                                    // size attribute records the original byte count, not the
                                    // length of the encoded text.
                                    byte[] bytes = reader.ReadBytes((int)fileInfo.Length);
                                    string bytes64 = System.Convert.ToBase64String(bytes);
                                    // The stored data is the Base64 text passed through Encrypt
                                    // with hashKey, and the path attribute is the folder in dotted
                                    // form, such as "Menu.Common".
                                    save.WriteDataGraphic(Resources.SpecialText.Encrypt(bytes64, hashKey), GetFolderFromPath(line, true), Path.GetFileName(line),fileInfo.Length.ToString(), @"binaryX");
                                }
                            }
                        }
                        // Close must run here because Dispose is empty; it adds the closing tags
                        // and releases the file.
                        save.Close();
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Returns the part after "BridevioV01Images" up to the last backslash, e.g.
        /// "...BridevioV01Images\\Menu\\Common\\a.png" gives "Menu\\Common", or "Menu.Common" with
        /// useDots. Returns an empty string if no subfolder remains after the tag.
        /// </summary>
        public static string GetFolderFromPath(string srcPath, bool useDots = false)
        {
            string fol = srcPath;
            // Without the tag, fol keeps the whole input, which is then returned (with dots if
            // useDots is set).
            int ii = srcPath.IndexOf(SEARCH_TAG_RESOURCES_IMAGE);
            if (ii >= 0)
            {
                var tmp = srcPath.Substring(ii + SEARCH_TAG_RESOURCES_IMAGE.Length);
                int il = tmp.LastIndexOf(@"\");
                // When the tag is present, the text after it must contain a backslash; otherwise
                // LastIndexOf returns -1 and Substring throws.
                fol = tmp.Substring(0, il);
            }
            if (useDots) fol = fol.Replace('\\', '.');
            // The tag leaves a leading separator behind. The dot test runs first because useDots
            // has already turned that backslash into a dot.
            if (fol.Length > 0 && fol[0] == '.') fol = fol.Substring(1);
            if (fol.Length > 0 && fol[0] == '\\') fol = fol.Substring(1);

            return fol;
        }
        #endregion
    }
}
