/*
 * Holds the tool-related user settings, with field initializers as defaults, and moves them
 * between three places: a configuration group named by GroupName (read by Load, written by Final),
 * a SortedList of dialog control values (filled by Load(list), read back by Update), and helper
 * objects that describe the chosen DGS job and tool files. The constructor that takes a
 * CurrentSettings stores it as parent and loads at once; the other two leave parent null, so
 * anything that calls through parent needs the first form. Tick counts are kept as space-separated
 * text and parsed back into three integers, and the reference-tool values are kept as eleven
 * strings in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Base;
using ResourcesBase;

namespace CommonSettings
{
    [Serializable()]
    public class CurrentSettingsTool : CurrentSettingsBase
    {
        /// <summary>
        /// Configuration group name used by both Load and Final; changing it before either call
        /// reads or writes a different group.
        /// </summary>
        public string GroupName = @"Settings\Tools";
        public bool AutoStore = true;
        public string DefaultPointCode = "POINTAA";
        public string DefaultStationCode = "STN";
        /// <summary>
        /// Only this startup value is stored in the configuration; Load and the checkbox branch of
        /// Update copy it into AllowDuplicatePointNos, which holds the value used while running.
        /// </summary>
        public bool AllowDuplicatePointNosStartup = true;
        public bool AllowDuplicatePointNos = true;
        public bool TraverseRadiate = true;
        public bool ViewName = true;
        public bool ViewDateTime = true;
        public int NullHeight = -10000;
        public float TrackerPenWidth = 0.25f; // millimeters

        public bool EnterPointAttributes;
        public bool ViewRestoreLayers;
        public bool AllowNewPointsInEntitiesDefault = false;

        public bool DXFZeroNullHeight = false;

        public bool PointOnNew = false;
        public bool JobSummaryOnNew = false;

        public bool StringRectangle = false;
        public bool StringPolygon = false;
        public bool StringPencil = false;
        public bool StringParallelOffset = false;

        public bool PencilStepPoint = true;
        public int PencilStepInPoints = 50; // points
        public double PencilStepInWorld = 2.00; // WCS
        public double LastToolRadius = 3.00;
        public bool LastToolTrimRadius = true;
        public double LastToolMandrelRadius = 5.00;
        public double LastToolCutterRadius = 5.00;
        public bool LastToolMandrelVisible = false;
        public double LastToolSegments = 3;
        public double LastToolSegmentDistance = 10.00;
        public double LastToolCutterOffset = 1.00;
        public int LastToolDGSSensitivityIndex = 0;
        public bool LastTraceEdgeFinder;
        /// <summary>
        /// Kept as a field rather than only behind the LastToolDGSZoomIndex property because Load
        /// passes it by ref, and C# does not allow a property as a ref argument.
        /// </summary>
        private int _LastToolDGSZoomIndex = 0;
        /// <summary>
        /// Load replaces each of these three strings with a ten-character string of ones when it
        /// comes back null, empty or shorter than nine characters.
        /// </summary>
        public string LastToolDGSCutReadoutsVisible = "110100001";
        public string LastToolDGSDrawReadoutsVisible = "111100011";
        public string LastToolDGSTraceReadoutsVisible = "1111111111";

        public string LastDGSFolder = "";
        public string LastDGSFolderPath = "";
        public string LastDGSFilename = "";

        public string LastDGSToolFolder = "";
        public string LastDGSToolFolderPath = "";
        public string LastDGSToolFilename = "";
        /// <summary>
        /// Set by SetLastDGSToolFileInfo and, when still empty, by SetReferenceToolSettings;
        /// GetActiveToolNames compares it with the current tool and reference tool files. Load and
        /// Final do not read or write it.
        /// </summary>
        public string PriorDGSToolFilename = "";
        public string LastDGSToolSetupPath = "";

        public double LastPCDDiameter = 10.0;
        public double LastPCDQuantity = 12.0;

        public string LastSectionSettings = "";

        public string DefaultLinestyleName = @"0 - Solid";

        /// <summary>
        /// Three integers separated by single spaces, written by SetLastDGSTicks and parsed by
        /// GetLastDGSTicks through SplitText. Only this string is persisted by Load and Final;
        /// LastDGSTicksError and LastDGSCommsError are not.
        /// </summary>
        public string LastDGSTicks = "0 0 0";
        public string LastDGSTicksError = "0 0 0";
        public string LastDGSCommsError = "";

        /// <summary>
        /// Filled as a block by SetReferenceToolSettings and returned in the same order by
        /// GetReferenceToolSettings; Load and Final do not store them.
        /// </summary>
        public string RefToolPath = "";
        public string RefToolOffsetX = "0";
        public string RefToolOffsetY = "0";
        public string RefToolBasePointX = "0";
        public string RefToolBasePointY = "0";
        public string RefToolLastToolOffsetX = "0";
        public string RefToolLastToolOffsetY = "0";
        public string RefToolXSet = "false";
        public string RefToolYSet = "false";
        public string RefToolZeroTicksX = "0";
        public string RefToolZeroTicksY = "0";

        public string RefToolFileNameX = "";
        public string RefToolFileNameY = "";
        public string OffsetToolFileNameX = "";
        public string OffsetToolFileNameY = "";

        public double LastDGSSawLength = 100.0;
        public double LastDGSSawWidth = 3.0;

        public string LastDGSForm = "Menu.100";

        public bool ToolBarMC4Visible = true;

        /// <summary>
        /// Text exchanged with dialog controls through Load(list) and Update; none of these three
        /// lists is read or written by Load or Final.
        /// </summary>
        public string PointNumberList = "1000/2000/";
        public string PointCodeList = "POINT/STN/TR";
        public string PointHeightList = "10.0/0.0/";

        public double LastDGSDiameterUsedInOffset = 0; // Diameter of tool used to make Offset
        public double LastDGSCircleDiameter;  // Shown in General tab of DGS.CIRCLE
        public bool SnapPointAtToolStart;

        #region Construct
        /// <summary>
        /// Stores the owning settings object first, then reads this group from the configuration,
        /// so the fields hold stored values as soon as the constructor returns.
        /// </summary>
        public CurrentSettingsTool(CurrentSettings data)
        {
            parent = data;
            Load();
        }
        /// <summary>
        /// Leaves parent null, so the UCTOC_textBoxD20 branch of Load(list) and the final call in
        /// Update cannot be used on an instance made this way.
        /// </summary>
        public CurrentSettingsTool()
        {
            parent = null;
        }
        /// <summary>
        /// The comparison with "mill" is exact and case-sensitive; any other value, including null,
        /// takes the second branch, which assigns the same strings as the field initializers.
        /// </summary>
        public CurrentSettingsTool(string machinetype)
        {
            parent = null;
            if (machinetype == "mill")
            {
                LastToolDGSCutReadoutsVisible = "110100000";
                LastToolDGSDrawReadoutsVisible = "111100010";
                LastToolDGSTraceReadoutsVisible = "1111111111";
            }
            else
            {
                LastToolDGSCutReadoutsVisible = "110100001";
                LastToolDGSDrawReadoutsVisible = "111100011";
                LastToolDGSTraceReadoutsVisible = "1111111111";
            }
        }
        #endregion

        #region Save and Load
        /// <summary>
        /// Passes each field by ref so the configuration manager can overwrite it with the stored
        /// value. The readout checks run after their three strings are read, and the
        /// duplicate-point copy runs last so the running flag starts equal to the stored startup
        /// flag.
        /// </summary>
        public override void Load()
        {
            Base.ConfigurationManager config = Base.Platform.GetConfigurationManager(GroupName);

            config.Get("Allow New Points", ref AllowNewPointsInEntitiesDefault);
            config.Get("Auto Store", ref AutoStore);
            config.Get("Default Point Code", ref DefaultPointCode);
            config.Get("Default Station Code", ref DefaultStationCode);
            config.Get("Traverse Radiate", ref TraverseRadiate);
            config.Get("View Name", ref ViewName);
            config.Get("View DateTime", ref ViewDateTime);
            config.Get("View Restore Layers", ref ViewRestoreLayers);

            config.Get("Null Height Value", ref NullHeight);
            config.Get("DXF Zero Null Height", ref DXFZeroNullHeight);

            config.Get("Point on New", ref PointOnNew);
            config.Get("Job Summary on New", ref JobSummaryOnNew);
            config.Get("Allow Duplicate Point Numbers", ref AllowDuplicatePointNosStartup);

            config.Get("Enter Point Attributes", ref EnterPointAttributes);

            config.Get("Tracker Pen Width mm", ref TrackerPenWidth);

            config.Get("String Rectangle", ref StringRectangle);
            config.Get("String Polygon", ref StringPolygon);
            config.Get("String Pencil", ref StringPencil);
            config.Get("String Parallel Offset", ref StringParallelOffset);

            config.Get("Pencil Step POINT", ref PencilStepPoint);
            config.Get("Pencil Step In Points", ref PencilStepInPoints);
            config.Get("Pencil Step In World Units", ref PencilStepInWorld);

            config.Get("Last Tool Radius", ref LastToolRadius);
            config.Get("Last Tool Trim Radius", ref LastToolTrimRadius);
            config.Get("Last Tool Mandrel Radius", ref LastToolMandrelRadius);
            config.Get("Last Tool Cutter Radius", ref LastToolCutterRadius);
            config.Get("Last Tool Mandrel Visible", ref LastToolMandrelVisible);

            config.Get("Last Tool Cutter Offset", ref LastToolCutterOffset);
            config.Get("Last Tool Segments", ref LastToolSegments);
            config.Get("Last Tool Segment Distance", ref LastToolSegmentDistance);
            config.Get("Last Tool DGS Sensitivity Index", ref LastToolDGSSensitivityIndex);
            // Uses the backing field directly; the property cannot be passed by ref.
            config.Get("Last Tool DGS Zoom Index", ref _LastToolDGSZoomIndex);

            config.Get("Last Tool DGS CUT Readouts Visible", ref LastToolDGSCutReadoutsVisible);
            config.Get("Last Tool DGS DRAW Readouts Visible", ref LastToolDGSDrawReadoutsVisible);
            config.Get("Last Tool DGS TRACE Readouts Visible", ref LastToolDGSTraceReadoutsVisible);
            config.Get("Last DGS Folder", ref LastDGSFolder);
            config.Get("Last DGS Folder Path", ref LastDGSFolderPath);
            config.Get("Last DGS Filename", ref LastDGSFilename);
            config.Get("Last DGS Tool Folder", ref LastDGSToolFolder);
            config.Get("Last DGS Tool Folder Path", ref LastDGSToolFolderPath);
            config.Get("Last DGS Tool Filename", ref LastDGSToolFilename);

            config.Get("Last PCD Diameter", ref LastPCDDiameter);
            config.Get("Last PCD Quantity", ref LastPCDQuantity);

            // A stored string shorter than nine characters, for example "1101", is discarded and
            // replaced by ten ones.
            if (string.IsNullOrEmpty(LastToolDGSCutReadoutsVisible) || LastToolDGSCutReadoutsVisible.Length < 9)
            {
                LastToolDGSCutReadoutsVisible = "1111111111";
            }
            if (string.IsNullOrEmpty(LastToolDGSDrawReadoutsVisible) || LastToolDGSDrawReadoutsVisible.Length < 9)
            {
                LastToolDGSDrawReadoutsVisible = "1111111111";
            }
            if (string.IsNullOrEmpty(LastToolDGSTraceReadoutsVisible) || LastToolDGSTraceReadoutsVisible.Length < 9)
            {
                LastToolDGSTraceReadoutsVisible = "1111111111";
            }

            config.Get("Last Section Settings", ref LastSectionSettings);

            config.Get("Default Linestyle", ref DefaultLinestyleName);

            config.Get("Last DGS Ticks", ref LastDGSTicks);

            config.Get("ToolBar MC4 Visible", ref ToolBarMC4Visible);
            config.Get("Snap Point AtToolStart", ref SnapPointAtToolStart);

            // Any change made to AllowDuplicatePointNos during an earlier session is discarded
            // here.
            AllowDuplicatePointNos = AllowDuplicatePointNosStartup;

        }
        /// <summary>
        /// Writes the fields back under the same key names Load uses, calls SaveGroup, and only
        /// then hands over to base.Final. The running flag AllowDuplicatePointNos is not written;
        /// only its startup counterpart is.
        /// </summary>
        public override void Final()
        {
            Base.ConfigurationManager config = Base.Platform.GetConfigurationManager(GroupName);

            config.Set("Allow New Points", AllowNewPointsInEntitiesDefault);
            config.Set("Auto Store", AutoStore);
            config.Set("Default Point Code", DefaultPointCode);
            config.Set("Default Station Code", DefaultStationCode);
            config.Set("Traverse Radiate", TraverseRadiate);
            config.Set("View Name", ViewName);
            config.Set("View DateTime", ViewDateTime);
            config.Set("View Restore Layers", ViewRestoreLayers);
            config.Set("Null Height Value", NullHeight);
            config.Set("DXF Zero Null Height", DXFZeroNullHeight);
            config.Set("Point on New", PointOnNew);
            config.Set("Job Summary on New", JobSummaryOnNew);

            config.Set("Allow Duplicate Point Numbers", AllowDuplicatePointNosStartup);

            config.Set("Enter Point Attributes", EnterPointAttributes);

            config.Set("Tracker Pen Width mm", TrackerPenWidth);

            config.Set("String Rectangle", StringRectangle);
            config.Set("String Polygon", StringPolygon);
            config.Set("String Pencil", StringPencil);
            config.Set("String Parallel Offset", StringParallelOffset);

            config.Set("Pencil Step POINT", PencilStepPoint);
            config.Set("Pencil Step In Points", PencilStepInPoints);
            config.Set("Pencil Step In World Units", PencilStepInWorld);

            config.Set("Last Tool Radius", LastToolRadius);
            config.Set("Last Tool Trim Radius", LastToolTrimRadius);
            config.Set("Last Tool Mandrel Radius", LastToolMandrelRadius);
            config.Set("Last Tool Cutter Radius", LastToolCutterRadius);
            config.Set("Last Tool Mandrel Visible", LastToolMandrelVisible);

            config.Set("Last Tool Segments", LastToolSegments);
            config.Set("Last Tool Segment Distance", LastToolSegmentDistance);
            config.Set("Last Tool Cutter Offset", LastToolCutterOffset);
            config.Set("Last Tool DGS Sensitivity Index", LastToolDGSSensitivityIndex);
            // Writes through the property, which returns the same backing field that Load filled.
            config.Set("Last Tool DGS Zoom Index", LastToolDGSZoomIndex);

            config.Set("Last Tool DGS CUT Readouts Visible", LastToolDGSCutReadoutsVisible);
            config.Set("Last Tool DGS DRAW Readouts Visible", LastToolDGSDrawReadoutsVisible);
            config.Set("Last Tool DGS TRACE Readouts Visible", LastToolDGSTraceReadoutsVisible);
            config.Set("Last DGS Folder", LastDGSFolder);
            config.Set("Last DGS Folder Path", LastDGSFolderPath);
            config.Set("Last DGS Filename", LastDGSFilename);
            config.Set("Last DGS Tool Folder", LastDGSToolFolder);
            config.Set("Last DGS Tool Folder Path", LastDGSToolFolderPath);
            config.Set("Last DGS Tool Filename", LastDGSToolFilename);

            config.Set("Last Section Settings", LastSectionSettings);

            config.Set("Default Linestyle", DefaultLinestyleName);

            config.Set("Last PCD Diameter", LastPCDDiameter);
            config.Set("Last PCD Quantity", LastPCDQuantity);

            config.Set("Last DGS Ticks", LastDGSTicks);

            config.Set("ToolBar MC4 Visible", ToolBarMC4Visible);
            config.Set("Snap Point AtToolStart", SnapPointAtToolStart);

            config.SaveGroup();

            base.Final();
        }

        /// <summary>
        /// Zeroes all three outputs first, so a null or empty string, or any token that fails to
        /// parse, leaves that output at 0 rather than at the caller's earlier value.
        /// </summary>
        public void GetLastDGSTicksError(ref int x, ref int y, ref int z)
        {
            x = 0;
            y = 0;
            z = 0;
            if (string.IsNullOrEmpty(LastDGSTicksError))
            {
                return;
            }
            SplitText(LastDGSTicksError, ref x, ref y, ref z);
        }
        /// <summary>
        /// Same pattern as GetLastDGSTicksError, applied to LastDGSTicks; "0 0 0" and an empty
        /// string both give x = y = z = 0.
        /// </summary>
        public void GetLastDGSTicks(ref int x, ref int y, ref int z)
        {
            x = 0;
            y = 0;
            z = 0;
            if (string.IsNullOrEmpty(LastDGSTicks))
            {
                return;
            }
            SplitText(LastDGSTicks, ref x, ref y, ref z);
        }
        /// <summary>
        /// Splits on single spaces. Empty tokens from repeated spaces are skipped and do not
        /// advance the position; a token that fails int.TryParse still advances it and leaves that
        /// output untouched; tokens after the third are ignored. Example: "12  -3 x 7" gives x =
        /// 12, y = -3, z unchanged, and 7 is ignored.
        /// </summary>
        void SplitText(string text, ref int x, ref int y, ref int z)
        {
            string[] words = text.Split(' ');
            int wordIndex = 0;
            foreach (string word in words)
            {
                if (!string.IsNullOrEmpty(word))
                {
                    int data = 0;
                    if (int.TryParse(word, out data))
                    {
                        switch (wordIndex)
                        {
                            case 0:
                                x = data;
                                break;
                            case 1:
                                y = data;
                                break;
                            case 2:
                                z = data;
                                break;
                        }
                    }
                    // Counting only non-empty tokens keeps "1  2 3" mapped to x = 1, y = 2, z = 3
                    // despite the double space.
                    wordIndex++;
                }
            }
        }

        /// <summary>
        /// A zero alignment adds no padding, so (5, -2, 7) is stored as "5 -2 7", which SplitText
        /// reads back unchanged.
        /// </summary>
        public void SetLastDGSTicks(int x, int y, int z)
        {
            LastDGSTicks = String.Format("{0,0} {1,0} {2,0}", x, y, z);
        }
        /// <summary>
        /// Uses the first three elements only; an array with fewer than three throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void SetLastDGSTicks(int[] xyz)
        {
            SetLastDGSTicks(xyz[0], xyz[1], xyz[2]);
        }

        public void SetLastDGSTicksError(int x, int y, int z)
        {
            LastDGSTicksError = String.Format("{0,0} {1,0} {2,0}", x, y, z);
        }
        public void SetLastDGSTicksError(int[] xyz)
        {
            SetLastDGSTicksError(xyz[0], xyz[1], xyz[2]);
        }
        /// <summary>
        /// An empty last path clears only the file name, keeping the previous folder fields. A
        /// relative path updates the file name but leaves both folder fields as they were, since
        /// they are set only when the path is rooted.
        /// </summary>
        public void SetLastDSGFileInfo(FileFolderManager manager)
        {
            if (string.IsNullOrEmpty(manager.GetLastFilePath()))
            {
                LastDGSFilename = "";
                return;
            }
            LastDGSFilename = Path.GetFileName(manager.GetLastFilePath());
            if (Path.IsPathRooted(manager.GetLastFilePath()))
            {
                LastDGSFolderPath = Path.GetDirectoryName(manager.GetLastFilePath());
                LastDGSFolder = manager.GetLastFolder(true);
            }

        }

        /// <summary>
        /// When no tool is chosen or the path is empty, the name and both folder fields are cleared
        /// together. PriorDGSToolFilename takes lastRefOffset in every case, including when it is
        /// null.
        /// </summary>
        public void SetLastDGSToolFileInfo(FileFolderManager manager, string lastRefOffset)
        {
            if (manager.IsToolChosen == false || string.IsNullOrEmpty(manager.GetLastFilePath()))
            {
                LastDGSToolFilename = "";
                LastDGSToolFolderPath = "";
                LastDGSToolFolder = "";
            }
            else
            {
                LastDGSToolFilename = Path.GetFileName(manager.GetLastFilePath());
                if (Path.IsPathRooted(manager.GetLastFilePath()))
                {
                    LastDGSToolFolderPath = Path.GetDirectoryName(manager.GetLastFilePath());
                    LastDGSToolFolder = manager.GetLastFolder(true);
                }
            }
            PriorDGSToolFilename = lastRefOffset;
        }

        /// <summary>
        /// Reads the same public field the setter below writes; this value is not persisted by Load
        /// or Final.
        /// </summary>
        public double GetLastDiameterUsedInOffset()
        {
            return LastDGSDiameterUsedInOffset;
        }

        public void SetLastDiameterUsedInOffset(double data)
        {
            LastDGSDiameterUsedInOffset = data;
        }
        /// <summary>
        /// Clears both folder fields first so they stay empty when no tool is chosen;
        /// LastDGSToolFilename is not touched here.
        /// </summary>
        public void SetCurrentToolNames(SELDAVEXLatheSettings data)
        {
            LastDGSToolFolder = "";
            LastDGSToolFolderPath = "";
            if (data.IsToolChosen)
            {
                LastDGSToolFolder = data.GetLastFolder();
                LastDGSToolFolderPath = data.GetLastFolderPathAndSubfolder();
            }
        }
        public int LastToolDGSZoomIndex
        {
            get { return _LastToolDGSZoomIndex; }
            set { _LastToolDGSZoomIndex = value; }
        }
        /// <summary>
        /// Joins folder path and file name with the platform separator, so "C:\Jobs" and "a.dgs"
        /// become "C:\Jobs\a.dgs". If that file is gone, the helper still gets both folder values
        /// but an empty file name.
        /// </summary>
        public void CopyLastDGSJobDetails(FileFolderManager data)
        {
            string path = LastDGSFolderPath + System.IO.Path.DirectorySeparatorChar + LastDGSFilename;

            if (System.IO.File.Exists(path))
            {
                data.SetAllFileDetails(LastDGSFilename, LastDGSFolder, LastDGSFolderPath);
            }
            else
            {
                data.SetAllFileDetails("", LastDGSFolder, LastDGSFolderPath);
            }
        }

        /// <summary>
        /// Same check as CopyLastDGSJobDetails for the tool file; it returns true only when the
        /// file exists and its name has been passed on.
        /// </summary>
        public bool CopyLastDGSToolDetails(FileFolderManager data)
        {
            string path = LastDGSToolFolderPath + System.IO.Path.DirectorySeparatorChar + LastDGSToolFilename;

            if (System.IO.File.Exists(path))
            {
                data.SetAllFileDetails(LastDGSToolFilename, LastDGSToolFolder, LastDGSToolFolderPath);
                return true;
            }
            else
            {
                data.SetAllFileDetails("", LastDGSToolFolder, LastDGSToolFolderPath);
            }
            return false;
        }

        /// <summary>
        /// Builds a display line from resource strings. With both tools chosen, the labels switch
        /// to their Offset forms when the prior tool file exists and matches either tool by name.
        /// The text then depends on whether the two tools share name and full path, share only a
        /// folder, or differ. A prior file that matched neither tool is added afterwards. An
        /// otherwise empty result becomes the setup-reference label wrapped in spaces.
        /// </summary>
        public string GetActiveToolNames(SELDAVEXLatheSettings tool, SELDAVEXLatheSettings refTool)
        {
            StringBuilder text = new StringBuilder();
            bool priorIsTool = false;
            if (tool.IsToolChosen && refTool.IsToolChosen)
            {
                string refTitle = "DGS.Ref.Tool";
                string toolTitle = "DGS.Tool";
                string refTitle1 = "DGS.Ref";
                // Checked only when PriorDGSToolFilename is non-empty and the file exists on disk;
                // otherwise the plain labels are kept.
                if (string.IsNullOrEmpty(PriorDGSToolFilename) == false && System.IO.File.Exists(PriorDGSToolFilename))
                {
                    if (tool.IsSameFileName(PriorDGSToolFilename))
                    {
                        priorIsTool = true;
                        toolTitle = "DGS.Tool.Offset";
                    }
                    if (refTool.IsSameFileName(PriorDGSToolFilename))
                    {
                        priorIsTool = true;
                        refTitle = "DGS.Ref.Tool.Offset";
                        refTitle1 = "DGS.Ref.Offset";
                    }
                }
                // All three comparisons use the reference tool's full path against the tool, so
                // sameName without sameFull means the two share a file name in different
                // locations.
                bool sameName = tool.IsSameFileName(refTool.GetFileNameFullPath());
                bool sameFull = tool.IsSameFileFullPath(refTool.GetFileNameFullPath());
                bool sameFolder = tool.IsSameFolder(refTool.GetFileNameFullPath());
                // Same name and same full path means one file serves both roles, so only the
                // reference label and its name are shown.
                if (sameName && sameFull)
                {
                    text.Append(PDN_Resources.GetString(refTitle) + " " + refTool.GetFileNameOnly());
                }
                else
                {
                    if (sameFolder)
                    {   // Short Path Name only
                        text.Append(PDN_Resources.GetString(toolTitle) + " " + tool.GetFileNameOnly() + ", " 
                            + PDN_Resources.GetString(refTitle1) + " " + refTool.GetFileNameOnly());
                    }
                    else
                    {
                        // Used when the two files are in different folders; both names are fetched
                        // with GetFileNameOnly(true) instead of the plain form used in the
                        // same-folder case.
                        text.Append(PDN_Resources.GetString(toolTitle) + " " + tool.GetFileNameOnly(true) + ", " 
                            + PDN_Resources.GetString(refTitle1) + " " + refTool.GetFileNameOnly(true));
                    }
                }
            }
            // Also runs when the tools are not both chosen, since priorIsTool then stays false;
            // the prior file is still listed if it exists and its name differs from the tool's.
            if (priorIsTool == false)
            {
                if (string.IsNullOrEmpty(PriorDGSToolFilename) == false && System.IO.File.Exists(PriorDGSToolFilename))
                {   // Can be more than one tool file used with same settings.
                    if (tool.IsSameFileName(PriorDGSToolFilename) == false)
                    {
                        // Adds ", " after earlier text, or a single leading space when nothing has
                        // been written yet.
                        text.Append(text.Length > 0 ? ", " : " ");
                        text.Append(PDN_Resources.GetString("DGS.Prior.Tool") + " " 
                            + System.IO.Path.GetFileNameWithoutExtension(PriorDGSToolFilename));
                    }
                }
            }
            // Non-empty text just gains a trailing space; empty text becomes " " + the
            // DGS.Setup.Ref string + " ".
            text.Append(text.Length > 0 ? " " : " " + PDN_Resources.GetString("DGS.Setup.Ref") + " ");
            return text.ToString();
        }

        /// <summary>
        /// Resets all eleven reference-tool fields to their defaults first, so a null argument or
        /// an unchosen tool leaves them cleared rather than holding stale values.
        /// </summary>
        public void SetReferenceToolSettings(SELDAVEXLatheSettings data)
        {
            RefToolPath = "";
            RefToolOffsetX = "0";
            RefToolOffsetY = "0";
            RefToolBasePointX = "0";
            RefToolBasePointY = "0";
            RefToolLastToolOffsetX = "0";
            RefToolLastToolOffsetY = "0";
            RefToolXSet = "false";
            RefToolYSet = "false";
            RefToolZeroTicksX = "0";
            RefToolZeroTicksY = "0";

            if (data != null && data.IsToolChosen)
            {
                // Values are taken in the same order GetReferenceToolSettings returns them, so a
                // round trip puts each string back in the field it came from.
                string[] xybasepoint = data.GetReferenceSettings();
                if (xybasepoint.Length > 8)
                {
                    int i = 0;
                    RefToolPath = xybasepoint[i++];
                    RefToolOffsetX = xybasepoint[i++];
                    RefToolOffsetY = xybasepoint[i++];
                    RefToolBasePointX = xybasepoint[i++];
                    RefToolBasePointY = xybasepoint[i++];
                    RefToolLastToolOffsetX = xybasepoint[i++];
                    RefToolLastToolOffsetY = xybasepoint[i++];
                    RefToolXSet = xybasepoint[i++];
                    RefToolYSet = xybasepoint[i++];
                    RefToolZeroTicksX = xybasepoint[i++];
                    RefToolZeroTicksY = xybasepoint[i++];
                    // Save prior tool just in case setup reference not done
                    if (string.IsNullOrEmpty(PriorDGSToolFilename))
                    {
                        PriorDGSToolFilename = RefToolPath;
                    }
                }
            }
        }

        /// <summary>
        /// Per-instance flag, starting true for each new object and not persisted; only
        /// ClearCommsError sets it to false.
        /// </summary>
        private bool FirstTimeCommsError = true;
        /// <summary>
        /// True only while a message is stored and ClearCommsError has not yet been called on this
        /// instance. After a clear, a later SetCommsError still stores text but this method keeps
        /// returning false.
        /// </summary>
        public bool IsCommsError()
        {
            return (string.IsNullOrEmpty(LastDGSCommsError) == false && FirstTimeCommsError == true);
        }

        /// <summary>
        /// Stores the current long date followed by the short time; IsCommsError only checks
        /// whether this string is empty.
        /// </summary>
        public void SetCommsError()
        {
            LastDGSCommsError = DateTime.Now.ToLongDateString() + DateTime.Now.ToShortTimeString();
        }
        public void ClearCommsError()
        {
            LastDGSCommsError = "";
            FirstTimeCommsError = false;
        }

        /// <summary>
        /// Returns a new eleven-element array on each call, in the order SetReferenceToolSettings
        /// reads its input.
        /// </summary>
        public string[] GetReferenceToolSettings()
        {
            return new string[] {
                RefToolPath, RefToolOffsetX, RefToolOffsetY,
                RefToolBasePointX, RefToolBasePointY,
                RefToolLastToolOffsetX, RefToolLastToolOffsetY,
                RefToolXSet, RefToolYSet,
                RefToolZeroTicksX, RefToolZeroTicksY };
        }
        #endregion

        #region Listing
        /// <summary>
        /// Walks the keys by index and replaces each value in place, so the key set never changes;
        /// keys not named below keep their values. Booleans become "Y" or "N". Any failure is
        /// rethrown as a new Exception whose message appends the info text.
        /// </summary>
        public void Load(SortedList<string, object> list)
        {
            string info = "";
            for (int i = 0; i < list.Keys.Count; i++)
            {
                string name = list.Keys[i];
                try
                {
                    // The cast requires each incoming value to be a string; anything else throws
                    // and reaches the catch below.
                    info = name + " \t" + (string)list[name];
                    switch (name)
                    {
                        case "UCTOP_textBoxA40":
                            list[name] = DefaultPointCode;
                            break;
                        case "UCTOP_textBoxA50":
                            list[name] = NullHeight.ToString();
                            break;
                        case "UCTOP_checkBoxA60":
                            list[name] = DXFZeroNullHeight ? "Y" : "N";
                            break;
                        case "UCTOP_textBoxD10":
                            list[name] = PointNumberList;
                            break;
                        case "UCTOP_textBoxD20":
                            list[name] = PointHeightList;
                            break;
                        case "UCTOP_textBoxD30":
                            list[name] = PointCodeList;
                            break;
                        case "UCTOPR_checkBoxC12":
                            list[name] = JobSummaryOnNew ? "Y" : "N";
                            break;
                        case "UCTOC_textBoxD20":
                            // Calls through parent, so this key throws when the instance was built
                            // without a CurrentSettings.
                            list[name] = parent.PaperDistanceText(TrackerPenWidth);
                            break;
                        case "UCTOT_checkBoxA20":
                            list[name] = AllowNewPointsInEntitiesDefault ? "Y" : "N";
                            break;
                        case "UCTOT_checkBoxA30":
                            list[name] = PointOnNew ? "Y" : "N";
                            break;
                        case "UCTOT_checkBoxA40":
                            list[name] = AllowDuplicatePointNosStartup ? "Y" : "N";
                            break;
                        case "UCTOT_checkBoxB10":
                            list[name] = TraverseRadiate ? "Y" : "N";
                            break;
                        case "UCTOT_checkBoxC10":
                            list[name] = ViewName ? "Y" : "N";
                            break;
                        case "UCTOT_checkBoxC20":
                            // This control holds the inverse of ViewDateTime, so true is shown as
                            // "N"; checkBoxC30 below holds the direct value.
                            list[name] = ViewDateTime ? "N" : "Y";
                            break;
                        case "UCTOT_checkBoxC30":
                            list[name] = ViewDateTime ? "Y" : "N";
                            break;
                        case "UCTOT_checkBoxC40":
                            list[name] = ViewRestoreLayers ? "Y" : "N";
                            break;
                    }
                }
                catch (Exception e) { throw new Exception(e.Message + " " + info); }
            }
            // Skip Base call as that applies to all tabs.
            // It only needs to be called in top level (this) so mixing for main CurrentSettings.
        }
        /// <summary>
        /// Reads the same keys back into the fields. A failure on one key, such as a non-string
        /// value, is swallowed and that field keeps its old value while the loop goes on. After the
        /// loop, parent is told which child changed, so parent must be set; that call is outside
        /// the try.
        /// </summary>
        public void Update(SortedList<string, object> list)
        {
            foreach (string name in list.Keys)
            {
                try
                {
                    string info = name + " \t" + (string)list[name];
                    switch (name)
                    {
                        case "UCTOP_textBoxA40":
                            DefaultPointCode = (string)list[name];
                            break;
                        case "UCTOP_textBoxA50":
                            // Conversion to an integer is left to parent.IntegerValue.
                            NullHeight = parent.IntegerValue((string)list[name]);
                            break;
                        case "UCTOP_checkBoxA60":
                            DXFZeroNullHeight = ((string)list[name] == "Y");
                            break;
                        case "UCTOP_textBoxD10":
                            PointNumberList = (string)list[name];
                            break;
                        case "UCTOP_textBoxD20":
                            PointHeightList = (string)list[name];
                            break;
                        case "UCTOP_textBoxD30":
                            PointCodeList = (string)list[name];
                            break;
                        case "UCTOPR_checkBoxC12":
                            JobSummaryOnNew = ((string)list[name] == "Y");
                            break;
                        case "UCTOC_textBoxD20":
                            // The text is converted back to a pen width by parent, then narrowed
                            // to float to fit TrackerPenWidth.
                            TrackerPenWidth = (float)parent.PaperDistanceValue((string)list[name]);
                            break;
                        case "UCTOT_checkBoxA20":
                            AllowNewPointsInEntitiesDefault = ((string)list[name] == "Y");
                            break;
                        case "UCTOT_checkBoxA30":
                            PointOnNew = ((string)list[name] == "Y");
                            break;
                        case "UCTOT_checkBoxA40":
                            AllowDuplicatePointNosStartup = ((string)list[name] == "Y");
                            // Copies the new startup value into the running flag as well, so the
                            // change takes effect at once and not only after the next Load.
                            AllowDuplicatePointNos = AllowDuplicatePointNosStartup;
                            break;
                        case "UCTOT_checkBoxB10":
                            TraverseRadiate = ((string)list[name] == "Y");
                            break;
                        case "UCTOT_checkBoxC10":
                            ViewName = ((string)list[name] == "Y");
                            break;
                        case "UCTOT_checkBoxC20":
                            // Mirrors the inversion in Load(list): "N" on checkBoxC20 means
                            // ViewDateTime is true. checkBoxC30 is not read back here.
                            ViewDateTime = ((string)list[name] == "N");
                            break;
                        case "UCTOT_checkBoxC40":
                            ViewRestoreLayers = ((string)list[name] == "Y");
                            break;
                    }
                }
                catch { }
            }
            // Skip Base call as that applies to all tabs.
            // It only needs to be called in top level (this) so mixing for main CurrentSettings.
            parent.UpdateChild(this.GetType().ToString());
        }
        #endregion
    }
}
