/*
 * Holds tool preferences and last-used tool, job-file and reference-offset state, and moves it
 * between its fields and the "Settings\Tools" configuration group. A CurrentSettings owner passes
 * itself to the constructor, which sets parent and calls Load at once, so stored values replace
 * the field initializers; Final writes the same keys back, saves the group and then runs the base
 * Final. In between, the job, tool and reference helpers copy names and offsets to and from
 * FileFolderManager and DGSLatheSettings objects, and GetActiveToolNames turns them into a
 * caption. The v3 region maps a SortedList of control-keyed strings onto a subset of these fields
 * in both directions.
 */
using System;
using System.Windows.Forms;
using System.IO;


using ResourcesBase;

namespace CommonSettings
{
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]

    public class CurrentSettingsTool : CurrentSettingsBase
    {
        /// <summary>
        /// Configuration group path used by both Load and Final, so changing it moves every
        /// persisted key of this class at once.
        /// </summary>
        public string GroupName = "Settings\\Tools";

        // These are the TOOL defaults, NOT the current settings, and need to be saved in their own section
        public bool AutoStore = true;


        /// <summary>
        /// These start false and take stored values only when Load reads them; Final writes them
        /// back under keys of matching names.
        /// </summary>
        public bool EnterPointAttributes;
        public bool ViewRestoreLayers;
        public bool AllowNewPointsInEntitiesDefault;
        public bool DXFZeroNullHeight;
        public bool PointOnNew;
        public bool JobSummaryOnNew;

        /// <summary>
        /// Read in Load and written in Final like the group above.
        /// </summary>
        public bool StringRectangle;
        public bool StringPolygon;
        public bool StringPencil;
        public bool StringParallelOffset;
        public bool LastToolMandrelVisible;

        public int LastToolDGSSensitivityIndex;

        /// <summary>
        /// Neither Load nor Final reads or writes this flag, so it lives only in this object.
        /// </summary>
        public bool LastTraceEdgeFinder;

        /// <summary>
        /// The backing field is what Load passes by ref to ConfigurationManager.Get, which a
        /// property cannot be; Final reads through the property, so both reach the same value.
        /// </summary>
        int _LastToolDGSZoomIndex;
        public int LastToolDGSZoomIndex
        {
            get { return _LastToolDGSZoomIndex; }
            set { _LastToolDGSZoomIndex = value; }
        }
        
        /// <summary>
        /// Only reached through GetLastDiameterUsedInOffset and SetLastDiameterUsedInOffset;
        /// neither this nor LastDGSCircleDiameter is persisted by Load or Final.
        /// </summary>
        public double LastDGSDiameterUsedInOffset;
        public double LastDGSCircleDiameter = 0.0;
        
        public string DefaultPointCode = "POINTAA";
        public string DefaultStationCode = "STN";
        /// <summary>
        /// The Startup field is the persisted value and AllowDuplicatePointNos is the session copy
        /// that Load and Update reset from it; Final saves only the Startup field, so a change made
        /// to the session copy alone is replaced at the next Load.
        /// </summary>
        public bool AllowDuplicatePointNosStartup = true;
        //default to true - put this v6 issue to rest
        public bool AllowDuplicatePointNos = true;
        public bool TraverseRadiate = true;
        /// <summary>
        /// Two fields declared on one line, both persisted under "View Name" and "View DateTime".
        /// </summary>
        public bool ViewName = true, ViewDateTime = true;

        //int to prevent fractional errors
        public int NullHeight = -10000;


        /// <summary>
        /// Stored under a key labelled in millimetres; the v3 conversion turns it into and out of
        /// text through parent's paper-distance helpers.
        /// </summary>
        public float TrackerPenWidth = 0.25f;
        /// <summary>
        /// Pencil stepping values, each persisted under a "Pencil Step" key.
        /// </summary>
        public bool PencilStepPoint = true;
        public int PencilStepInPoints = 50;
        public double PencilStepInWorld = 2.0;

        /// <summary>
        /// Last-used tool geometry, persisted under "Last Tool" keys; LastToolSegments is a double,
        /// so it is stored and read as one.
        /// </summary>
        public double LastToolRadius = 3.0;
        public bool LastToolTrimRadius = true;
        public double LastToolMandrelRadius = 5.0;
        public double LastToolCutterRadius = 5.0;
        public double LastToolCutterOffset = 1.0;
        public double LastToolSegments = 3;
        public double LastToolSegmentDistance = 10.0;
        /// <summary>
        /// The constructor that takes a machine type may replace these defaults, and Load replaces
        /// any stored value shorter than 9 characters with ten '1' characters.
        /// </summary>
        public string LastToolDGSCutReadoutsVisible = "110100001";
        public string LastToolDGSDrawReadoutsVisible = "111100011";
        public string LastToolDGSTraceReadoutsVisible = "1111111111";

        /// <summary>
        /// Filled by SetLastDSGFileInfo and read back by CopyLastDGSJobDetails, which checks that
        /// folder path plus filename exists.
        /// </summary>
        public string LastDGSFolder = "";
        public string LastDGSFolderPath = "";
        public string LastDGSFilename = "";

        /// <summary>
        /// Filled by SetLastDGSToolFileInfo and SetCurrentToolNames and read back by
        /// CopyLastDGSToolDetails; PriorDGSToolFilename holds a full path that GetActiveToolNames
        /// checks with File.Exists and is not persisted by Load or Final.
        /// </summary>
        public string LastDGSToolFolder = "";
        public string LastDGSToolFolderPath = "";
        public string LastDGSToolFilename = "";
        public string PriorDGSToolFilename = "";
        public string LastDGSToolSetupPath = "";

        public double LastPCDDiameter = 10.0;
        public double LastPCDQuantity = 12.0;

        public string LastSectionSettings = "";

        public string DefaultLinestyleName = "0 - Solid";

        /// <summary>
        /// Three space-separated integers written by SetLastDGSTicks and parsed by SplitText; only
        /// LastDGSTicks is persisted, the error and comms strings stay in memory.
        /// </summary>
        public string LastDGSTicks = "0 0 0";
        public string LastDGSTicksError = "0 0 0";
        public string LastDGSCommsError = "";


        /// <summary>
        /// Eleven reference tool values kept as strings in the order SetReferenceToolSettings reads
        /// them and GetReferenceToolSettings returns them; numeric ones default to "0" and flags to
        /// "false", and none is persisted by Load or Final.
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

        public double LastDGSSawLength = 100;
        public double LastDGSSawWidth = 3;
        public string LastDGSForm = "Menu.100";

        /// <summary>
        /// Persisted under "ToolBar MC4 Visible" and "Snap Point AtToolStart".
        /// </summary>
        public bool ToolBarMC4Visible = true;
        public bool SnapPointAtToolStart;
        /// <summary>
        /// Starts true and ClearCommsError sets it false; nothing in this class sets it true again,
        /// so after the first clear IsCommsError returns false for the rest of this object's life.
        /// </summary>
        private bool FirstTimeCommsError = true;

        /// <summary>
        /// Slash-separated lists read and written only by the v3 conversion methods, not by Load or
        /// Final.
        /// </summary>
        public string  PointNumberList = "1000/2000/";
        public string PointCodeList = "POINT/STN/TR";
        public string  PointHeightList = "10.0/0.0/";


        /// <summary>
        /// Loads immediately, so every persisted field holds its stored value rather than its
        /// initializer once construction ends.
        /// </summary>
        public CurrentSettingsTool(CurrentSettings data)
        {
            parent = data;
            Load();
        }

        /// <summary>
        /// Leaves parent null and does not load; the v3 Load and Update reach parent for some keys,
        /// so they need an instance built with a CurrentSettings owner.
        /// </summary>
        public CurrentSettingsTool()
        {
            parent = null;

        }

        /// <summary>
        /// Only the exact, case-sensitive text "mill" chooses the first set of readout strings; any
        /// other value, null included, gets the same strings as the field initializers, and nothing
        /// is loaded.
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

        /// <summary>
        /// Reads each persisted field from the group, passing the field by ref together with its
        /// key; keys must match those in Final for a value to round-trip.
        /// </summary>
        public override void Load()
        {
            Base.ConfigurationManager machineConfig;

            machineConfig = Base.Platform.GetConfigurationManager(GroupName);
            machineConfig.Get("Allow New Points", ref AllowNewPointsInEntitiesDefault);

            machineConfig.Get("Auto Store", ref AutoStore);
            machineConfig.Get("Default Point Code", ref DefaultPointCode);
            machineConfig.Get("Default Station Code", ref DefaultStationCode);

            machineConfig.Get("Traverse Radiate", ref TraverseRadiate);
            machineConfig.Get("View Name", ref ViewName);
            machineConfig.Get("View DateTime", ref ViewDateTime);
            machineConfig.Get("View Restore Layers", ref ViewRestoreLayers);

            machineConfig.Get("Null Height Value", ref NullHeight);
            machineConfig.Get("DXF Zero Null Height", ref DXFZeroNullHeight);
            machineConfig.Get("Point on New", ref PointOnNew);
            machineConfig.Get("Job Summary on New", ref JobSummaryOnNew);
            machineConfig.Get("Allow Duplicate Point Numbers", ref AllowDuplicatePointNosStartup);
            machineConfig.Get("Enter Point Attributes", ref EnterPointAttributes);


            machineConfig.Get("Tracker Pen Width mm", ref TrackerPenWidth);

            machineConfig.Get("String Rectangle", ref StringRectangle);
            machineConfig.Get("String Polygon", ref StringPolygon);
            machineConfig.Get("String Pencil", ref StringPencil);
            machineConfig.Get("String Parallel Offset", ref StringParallelOffset);

            machineConfig.Get("Pencil Step POINT", ref PencilStepPoint);
            machineConfig.Get("Pencil Step In Points", ref PencilStepInPoints);
            machineConfig.Get("Pencil Step In World Units", ref PencilStepInWorld);

            machineConfig.Get("Last Tool Radius", ref LastToolRadius);
            machineConfig.Get("Last Tool Trim Radius", ref LastToolTrimRadius);
            machineConfig.Get("Last Tool Mandrel Radius", ref LastToolMandrelRadius);
            machineConfig.Get("Last Tool Cutter Radius", ref LastToolCutterRadius);
            machineConfig.Get("Last Tool Mandrel Visible", ref LastToolMandrelVisible);
            machineConfig.Get("Last Tool Cutter Offset", ref LastToolCutterOffset);
            machineConfig.Get("Last Tool Segments", ref LastToolSegments);
            machineConfig.Get("Last Tool Segment Distance", ref LastToolSegmentDistance);

            machineConfig.Get("Last Tool DGS Sensitivity Index", ref LastToolDGSSensitivityIndex);
            // The backing field is used here because a property cannot be passed by ref.
            machineConfig.Get("Last Tool DGS Zoom Index", ref _LastToolDGSZoomIndex);

            machineConfig.Get("Last Tool DGS CUT Readouts Visible", ref LastToolDGSCutReadoutsVisible);
            machineConfig.Get("Last Tool DGS DRAW Readouts Visible", ref LastToolDGSDrawReadoutsVisible);
            machineConfig.Get("Last Tool DGS TRACE Readouts Visible", ref LastToolDGSTraceReadoutsVisible);

            machineConfig.Get("Last DGS Folder", ref LastDGSFolder);
            machineConfig.Get("Last DGS Folder Path", ref LastDGSFolderPath);
            machineConfig.Get("Last DGS Filename", ref LastDGSFilename);

            machineConfig.Get("Last DGS Tool Folder", ref LastDGSToolFolder);
            machineConfig.Get("Last DGS Tool Folder Path", ref LastDGSToolFolderPath);
            machineConfig.Get("Last DGS Tool Filename", ref LastDGSToolFilename);

            machineConfig.Get("Last PCD Diameter", ref LastPCDDiameter);
            machineConfig.Get("Last PCD Quantity", ref LastPCDQuantity);

            // These checks run after the three readout strings are read, so they cover stored
            // values as well as defaults; for example a stored "1101" has length 4, fails the test
            // and becomes "1111111111", while "110100001" has length 9 and is kept.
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
            machineConfig.Get("Last Section Settings", ref LastSectionSettings);

            machineConfig.Get("Default Linestyle", ref DefaultLinestyleName);

            machineConfig.Get("Last DGS Ticks", ref LastDGSTicks);

            machineConfig.Get("ToolBar MC4 Visible", ref ToolBarMC4Visible);
            machineConfig.Get("Snap Point AtToolStart", ref SnapPointAtToolStart); 


            // Resets the session flag from the just-loaded startup value, discarding any earlier
            // session change.
            AllowDuplicatePointNos = AllowDuplicatePointNosStartup;
        }

        /// <summary>
        /// Writes the same keys Load reads, then saves the group, then runs the base Final; the
        /// order matters because SaveGroup must come after every Set for all values to be included.
        /// </summary>
        public override void Final()
        {
            Base.ConfigurationManager machineConfig;

            machineConfig = Base.Platform.GetConfigurationManager(GroupName);
            machineConfig.Set("Allow New Points", AllowNewPointsInEntitiesDefault);

            machineConfig.Set("Auto Store", AutoStore);
            machineConfig.Set("Default Point Code", DefaultPointCode);
            machineConfig.Set("Default Station Code", DefaultStationCode);


            machineConfig.Set("Traverse Radiate", TraverseRadiate);
            machineConfig.Set("View Name", ViewName);
            machineConfig.Set("View DateTime", ViewDateTime);
            machineConfig.Set("View Restore Layers", ViewRestoreLayers);
            machineConfig.Set("Null Height Value", NullHeight);
            machineConfig.Set("DXF Zero Null Height", DXFZeroNullHeight);
            machineConfig.Set("Point on New", PointOnNew);
            machineConfig.Set("Job Summary on New", JobSummaryOnNew);
            machineConfig.Set("Allow Duplicate Point Numbers", AllowDuplicatePointNosStartup);
            machineConfig.Set("Enter Point Attributes", EnterPointAttributes);

            machineConfig.Set("Tracker Pen Width mm", TrackerPenWidth);


            machineConfig.Set("String Rectangle", StringRectangle);
            machineConfig.Set("String Polygon", StringPolygon);
            machineConfig.Set("String Pencil", StringPencil);
            machineConfig.Set("String Parallel Offset", StringParallelOffset);

            machineConfig.Set("Pencil Step POINT", PencilStepPoint);
            machineConfig.Set("Pencil Step In Points", PencilStepInPoints);
            machineConfig.Set("Pencil Step In World Units", PencilStepInWorld);

            machineConfig.Set("Last Tool Radius", LastToolRadius);
            machineConfig.Set("Last Tool Trim Radius", LastToolTrimRadius);
            machineConfig.Set("Last Tool Mandrel Radius", LastToolMandrelRadius);
            machineConfig.Set("Last Tool Cutter Radius", LastToolCutterRadius);
            machineConfig.Set("Last Tool Mandrel Visible", LastToolMandrelVisible);
            machineConfig.Set("Last Tool Segments", LastToolSegments);
            machineConfig.Set("Last Tool Segment Distance", LastToolSegmentDistance);

            machineConfig.Set("Last Tool Cutter Offset", LastToolCutterOffset);

            machineConfig.Set("Last Tool DGS Sensitivity Index", LastToolDGSSensitivityIndex);
            machineConfig.Set("Last Tool DGS Zoom Index", LastToolDGSZoomIndex);

            machineConfig.Set("Last Tool DGS CUT Readouts Visible", LastToolDGSCutReadoutsVisible);
            machineConfig.Set("Last Tool DGS DRAW Readouts Visible", LastToolDGSDrawReadoutsVisible);
            machineConfig.Set("Last Tool DGS TRACE Readouts Visible", LastToolDGSTraceReadoutsVisible);

            machineConfig.Set("Last DGS Folder", LastDGSFolder);
            machineConfig.Set("Last DGS Folder Path", LastDGSFolderPath);
            machineConfig.Set("Last DGS Filename", LastDGSFilename);

            machineConfig.Set("Last DGS Tool Folder", LastDGSToolFolder);
            machineConfig.Set("Last DGS Tool Folder Path", LastDGSToolFolderPath);
            machineConfig.Set("Last DGS Tool Filename", LastDGSToolFilename);


            machineConfig.Set("Last Section Settings", LastSectionSettings);

            machineConfig.Set("Default Linestyle", DefaultLinestyleName);

            machineConfig.Set("Last PCD Diameter", LastPCDDiameter);
            machineConfig.Set("Last PCD Quantity", LastPCDQuantity);

            machineConfig.Set("Last DGS Ticks", LastDGSTicks);

            machineConfig.Set("ToolBar MC4 Visible", ToolBarMC4Visible);
            machineConfig.Set("Snap Point AtToolStart", SnapPointAtToolStart);
            

            // One save for the whole group after all values are set.
            machineConfig.SaveGroup();

            base.Final();

        }

        /// <summary>
        /// Zeroes all three outputs first, so an empty string or missing words leave 0 in the unset
        /// positions.
        /// </summary>
        public void GetLastDGSTicksError(ref int x, ref int y, ref int z)
        {
            x = 0;
            y = 0;
            z = 0;
            if (string.IsNullOrEmpty(LastDGSTicksError)) return;
            SplitText(LastDGSTicksError, ref x, ref y, ref z);
        }
        public void GetLastDGSTicks(ref int x, ref int y, ref int z)
        {
            x = 0;
            y = 0;
            z = 0;
            if (string.IsNullOrEmpty(LastDGSTicks)) return;
            SplitText(LastDGSTicks, ref x, ref y, ref z);
        }

        /// <summary>
        /// Splits on single spaces and assigns the first three non-empty words to x, y and z by
        /// position; for example "5  abc 7" gives words "5", "", "abc", "7", the empty word is
        /// skipped, "abc" fails to parse but still uses position 1, so x=5, y keeps its prior value
        /// and z=7.
        /// </summary>
        private void SplitText(string text, ref int x, ref int y, ref int z)
        {
            string[] words = text.Split(' ');
            int idx = 0;

            foreach (string word in words)
            {
                // Consecutive spaces produce empty words, which are skipped without advancing the
                // position.
                if (!string.IsNullOrEmpty(word))
                {
                    int value = 0;
                    if (int.TryParse(word,out value))
                    {
                        switch (idx)
                        {
                            case 0:
                                x = value;
                                break;

                            case 1:
                                y = value;
                                break;
                            case 2:
                                z = value;
                                break;
                        }
                    }
                    // Advances even when parsing fails, so a bad word still occupies its slot;
                    // words past the third are parsed but match no case.
                    idx++;
                }
            }
        }

        public void SetLastDGSTicks(int x, int y, int z)
        {
            // Alignment 0 adds no padding, so 12, -3, 4 becomes "12 -3 4", which SplitText reads
            // back as the same three numbers.
            LastDGSTicks = string.Format("{0,0} {1,0} {2,0}", x, y, z);
        }
        /// <summary>
        /// Needs at least three elements, or indexing throws IndexOutOfRangeException; elements
        /// past the third are ignored.
        /// </summary>
        public void SetLastDGSTicks(int[] xyz)
        {
            SetLastDGSTicks(xyz[0],xyz[1],xyz[2]);
        }

        public void SetLastDGSTicksError(int x, int y, int z)
        {
            LastDGSTicksError = string.Format("{0,0} {1,0} {2,0}", x, y, z);
        }
        public void SetLastDGSTicksError(int[] xyz)
        {
            SetLastDGSTicksError(xyz[0], xyz[1], xyz[2]);
        }
 
     //Last pointer to JOB
        public void SetLastDSGFileInfo(ResourcesBase.FileFolderManager manager)
        {
            // An empty last path clears only the filename; the folder fields keep their previous
            // values.
            if (string.IsNullOrEmpty(manager.GetLastFilePath()))
            {
                LastDGSFilename = "";
                return;
            }
            LastDGSFilename = System.IO.Path.GetFileName(manager.GetLastFilePath());

            // For a relative path the filename is updated but both folder fields keep their
            // previous values.
            if (System.IO.Path.IsPathRooted(manager.GetLastFilePath()))
            {
                LastDGSFolderPath = System.IO.Path.GetDirectoryName(manager.GetLastFilePath());
                LastDGSFolder = manager.GetLastFolder(true);
            }
        }

        public void SetLastDGSToolFileInfo(ResourcesBase.FileFolderManager manager, string lastRefOffset)
        {
            // With no tool chosen or no last path, all three tool file fields are cleared
            // together.
            if (!manager.IsToolChosen || string.IsNullOrEmpty(manager.GetLastFilePath()))
            {
                LastDGSToolFilename = "";
                LastDGSToolFolderPath = "";
                LastDGSToolFolder = "";
                
            }
            else
            {
                LastDGSToolFilename = System.IO.Path.GetFileName(manager.GetLastFilePath());

                if (System.IO.Path.IsPathRooted(manager.GetLastFilePath()))
                {
                    LastDGSToolFolderPath = System.IO.Path.GetDirectoryName(manager.GetLastFilePath());
                    LastDGSToolFolder = manager.GetLastFolder(true);
                }
            }
            // Set on every call whichever branch ran, so passing an empty string clears the prior
            // tool name.
            PriorDGSToolFilename = lastRefOffset;
        }

        public double GetLastDiameterUsedInOffset()
        {
            return LastDGSDiameterUsedInOffset;
        }
        public void SetLastDiameterUsedInOffset(double data)
        {
            LastDGSDiameterUsedInOffset = data;
        }
        /// <summary>
        /// Clears both folder fields first so that, with no tool chosen, they end empty;
        /// LastDGSToolFilename is left unchanged.
        /// </summary>
        public void SetCurrentToolNames(DGSLatheSettings data)
        {
            LastDGSToolFolder = "";
            LastDGSToolFolderPath = "";
            
            if (data.IsToolChosen)
           {
                LastDGSToolFolder = data.GetLastFolder();
                LastDGSToolFolderPath = data.GetLastFolderPathAndSubfolder();
           }
        }

//Used to copy the last opened login/Job folder and file names to here for resuse
        public void CopyLastDGSJobDetails(ResourcesBase.FileFolderManager data)
        {
            // The separator is appended so folder path and filename form one path; when that file
            // no longer exists the folders are still passed on with an empty filename.
            string path = LastDGSFolderPath + System.IO.Path.DirectorySeparatorChar;
            if (System.IO.File.Exists(path + LastDGSFilename))
            {
                data.SetAllFileDetails(LastDGSFilename, LastDGSFolder, LastDGSFolderPath);
            }
            else
            {
                data.SetAllFileDetails("", LastDGSFolder, LastDGSFolderPath);
            }
        }

//Used to copy the last opened login/Job tool folder and file names to here for reuse
        public bool CopyLastDGSToolDetails(ResourcesBase.FileFolderManager data)
        {
            // Returns true only when the stored tool file exists; either way the folder details
            // are copied into data.
            string path = LastDGSToolFolderPath + System.IO.Path.DirectorySeparatorChar;
            if (System.IO.File.Exists(path + LastDGSToolFilename))
            {
                data.SetAllFileDetails(LastDGSToolFilename, LastDGSToolFolder, LastDGSToolFolderPath);
                return true;
            }
            else
            {
                data.SetAllFileDetails("", LastDGSToolFolder, LastDGSToolFolderPath);
                return false;
            }
        }

//Get/set last ref offset methods folder and file names

        public string GetActiveToolNames(DGSLatheSettings tool, DGSLatheSettings refTool)
        {
            // Builds a caption from the resource strings: tool and reference names when both are
            // chosen, then the prior tool name when it is not already shown, then a trailing space
            // or, with nothing else added, the setup-reference text.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            bool taken = false;

            if (tool.IsToolChosen && refTool.IsToolChosen)
            {
                string s1 = "DGS.Ref.Tool";
                string s2 = "DGS.Tool";
                string s3 = "DGS.Ref";

                // When the prior file exists and matches the tool or reference file name, the
                // matching label switches to its "Offset" resource key and taken stops the prior
                // name being listed again.
                if (!string.IsNullOrEmpty(PriorDGSToolFilename) && File.Exists(PriorDGSToolFilename))
                {
                    if (tool.IsSameFileName(PriorDGSToolFilename))
                    {
                        taken = true;
                        s2 = "DGS.Tool.Offset";
                    }

                    if (refTool.IsSameFileName(PriorDGSToolFilename))
                    {
                        taken = true;
                        s1 = "DGS.Ref.Tool.Offset";
                        s3 = "DGS.Ref.Offset";
                    }
                }

                // All three comparisons are made against the reference tool's full path before the
                // choice below.
                bool sameName = tool.IsSameFileName(refTool.GetFileNameFullPath());
                bool sameFull = tool.IsSameFileFullPath(refTool.GetFileNameFullPath());
                bool sameFolder = tool.IsSameFolder(refTool.GetFileNameFullPath());

                // Same name and same full path means one file serves both roles, so only the
                // reference name is shown; a shared folder shows short names, and different
                // folders use GetFileNameOnly(true) for both.
                if (sameName & sameFull)
                {//one tool setup as a sub file in XML
                    sb.Append(PDN_Resources.GetString(s1) + " " + refTool.GetFileNameOnly());
                }
                else if (sameFolder)
                {
                    sb.Append(PDN_Resources.GetString(s2) + " " + tool.GetFileNameOnly()
                     + ", " + PDN_Resources.GetString(s3) + " " + refTool.GetFileNameOnly());
                }
                else
                {//datafolders in v4 are different
                    sb.Append(PDN_Resources.GetString(s2) + " " + tool.GetFileNameOnly(true)
                     + ", " + PDN_Resources.GetString(s3) + " " + refTool.GetFileNameOnly(true));
                }

            }
            // Added only when the prior file was not already matched above, still exists, and
            // differs by name from the current tool, so the same file is not shown twice.
            if (!taken && !string.IsNullOrEmpty(PriorDGSToolFilename)
                && File.Exists(PriorDGSToolFilename) && !tool.IsSameFileName(PriorDGSToolFilename))
            {
                // A comma separates it from tool names already present; otherwise it starts with a
                // single space.
                sb.Append(sb.Length>0?", ":" ");
                sb.Append(PDN_Resources.GetString("DGS.Prior.Tool") + " " + System.IO.Path.GetFileNameWithoutExtension(PriorDGSToolFilename));
            }

            // With text already present only a space is added; with none, as when a tool is
            // missing and there is no prior file, the result is the setup-reference text between
            // two spaces.
            sb.Append(sb.Length>0?" ":" " + PDN_Resources.GetString("DGS.Setup.Ref") + " ");

            return sb.ToString();
        }

        /// <summary>
        /// Resets all eleven reference fields first, so a null data or one with no tool chosen
        /// leaves them at their defaults.
        /// </summary>
        public void SetReferenceToolSettings(DGSLatheSettings data)
        {
            //clear out the offsets if data is null (either a profile or no file open)  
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

            //update if there's a tool file open
            if (data != null && data.IsToolChosen)
            {
                string[] readout = data.GetReferenceSettings();
                // Needs at least eleven entries, one per field, read in the order
                // GetReferenceToolSettings returns them; a shorter array leaves the defaults just
                // set, and entries past the eleventh are ignored.
                if (readout.Length > 10)
                {
                    int i = 0;
                    RefToolPath = readout[i++];
                    RefToolOffsetX = readout[i++];
                    RefToolOffsetY = readout[i++];
                    RefToolBasePointX = readout[i++];
                    RefToolBasePointY = readout[i++];
                    RefToolLastToolOffsetX = readout[i++];
                    RefToolLastToolOffsetY = readout[i++];
                    RefToolXSet = readout[i++];
                    RefToolYSet = readout[i++];
                    RefToolZeroTicksX = readout[i++];
                    RefToolZeroTicksY = readout[i++];
                    //set Prior Filename if it's not already been set
                    if (string.IsNullOrEmpty(PriorDGSToolFilename))
                    {
                        PriorDGSToolFilename = RefToolPath;
                    }
                }
            }
        }

        /// <summary>
        /// True only while an error text is stored and ClearCommsError has never been called on
        /// this object.
        /// </summary>
        public bool IsCommsError()
        {
            return !string.IsNullOrEmpty(LastDGSCommsError) && FirstTimeCommsError;
        }
	    public void SetCommsError()
        {
            // The text joins the long date and short time; IsCommsError only tests whether it is
            // empty.
            LastDGSCommsError = DateTime.Now.ToLongDateString() + DateTime.Now.ToShortTimeString();
        }
	    public void ClearCommsError()
        {
            LastDGSCommsError = "";
            FirstTimeCommsError = false;
        }

        /// <summary>
        /// Returns the eleven reference values in the same order SetReferenceToolSettings reads
        /// them, so the array can be passed back in.
        /// </summary>
        public string[] GetReferenceToolSettings()
        {
            string[] retval = new string[]{ RefToolPath,
                RefToolOffsetX,
                RefToolOffsetY,
                RefToolBasePointX,
                RefToolBasePointY,
                RefToolLastToolOffsetX,
                RefToolLastToolOffsetY,
                RefToolXSet,
                RefToolYSet,
                RefToolZeroTicksX,
                RefToolZeroTicksY
            };
            return retval;
        }


#region convert v3 to v4

	    /// <summary>
	    /// Writes current field values into the list for each recognised control key, leaving other
	    /// keys unchanged; setting a value for an existing key keeps the key order that the index
	    /// loop walks.
	    /// </summary>
	    public void Load(System.Collections.Generic.SortedList<string, object> list)
	    {
            string lastLine = "";
		    for (int i = 0; i < list.Keys.Count; i++)
		    {
			    string key = list.Keys[i];
			    try
			    {
				    // The string cast runs before the switch, so a non-string value throws here
				    // and the rethrow below names the key that failed.
				    lastLine = key + " \t" + (string)list[key];
				    switch (key)
				    {
					    case "UCTOP_textBoxA40":                            // "Point Code"
						    list[key] = this.DefaultPointCode;
						    break;
					    case "UCTOP_textBoxA50":                            // "Null Height"
                            list[key] = this.NullHeight.ToString();
						    break;
					    case "UCTOP_checkBoxA60":                            // "Convert Null Height"
						    list[key] = this.DXFZeroNullHeight ? "Y" : "N";
						    break;
					    case "UCTOP_textBoxD10":                            // "Numbers"
						    list[key] = this.PointNumberList;
						    break;
					    case "UCTOP_textBoxD20":                            // "Heights"
						    list[key] = this.PointHeightList;
						    break;
					    case "UCTOP_textBoxD30":                            // "Codes"
						    list[key] = this.PointCodeList;
						    break;
					    case "UCTOPR_checkBoxC12":                          // check job summary
						    list[key] = this.JobSummaryOnNew ? "Y" : "N";
						    break;
					    case "UCTOC_textBoxD20":                            // GS/Tracker Pen Size
						    // Reaches parent, so this key throws when the instance was built
						    // without an owner.
						    list[key] = parent.PaperDistanceText(this.TrackerPenWidth);
						    break;
					    case "UCTOT_checkBoxA20":                           // "Allow New Points in Entities"
						    list[key] = this.AllowNewPointsInEntitiesDefault ? "Y" : "N";
						    break;
					    case "UCTOT_checkBoxA30":                          
						    list[key] = this.PointOnNew ? "Y" : "N";
						    break;
					    case "UCTOT_checkBoxA40":                          //  "Duplicate Point Numbers"
						    list[key] = (this.AllowDuplicatePointNosStartup) ? "Y" : "N";
						    break;
					    case "UCTOT_checkBoxB10":                           // "Traverse Radiate"
						    list[key] = this.TraverseRadiate ? "Y" : "N";
						    break;
					    case "UCTOT_checkBoxC10":                           // "Name Visible"
						    list[key] = this.ViewName ? "Y" : "N";
						    break;
					    // C20 receives the inverse of ViewDateTime and C30 the plain value; Update
					    // reads only C20 and compares with "N", so ViewDateTime round-trips
					    // through C20.
					    case "UCTOT_checkBoxC20":                           // "Date and Time"
						    list[key] = this.ViewDateTime ? "N" : "Y";
						    break;
					    case "UCTOT_checkBoxC30":
						    list[key] = this.ViewDateTime ? "Y" : "N";
						    break;
					    case "UCTOT_checkBoxC40":                              // "Restore Layer"
						    list[key] = this.ViewRestoreLayers ? "Y" : "N";
						    break;
				    }
			    }
                catch (System.Exception se)
                {
                    // Rethrows as a plain Exception carrying the original message plus the key and
                    // value text, ending the loop at the first failure.
                    throw new System.Exception(se.Message + " " + lastLine);
                }
		    }
	    }


	    /// <summary>
	    /// Reads recognised control keys back into fields, treating only an exact "Y" as true, then
	    /// notifies parent with this type's full name.
	    /// </summary>
	    public void Update(System.Collections.Generic.SortedList<string, object> list)
	    {
		    foreach (string key in list.Keys)
		    {
			    // Any failure on one key, such as a non-string value or a null parent, is caught
			    // here, so that field keeps its old value and the loop goes on to the next key.
			    try
			    {	string s = key + " \t" + (string)list[key];
				    switch (key)
				    {
					    case "UCTOP_textBoxA40":                 // "Point Code"
						    this.DefaultPointCode = (string)list[key];
						    break;
					    case "UCTOP_textBoxA50":                 // "Null Height"
						    // Null Height is converted to an integer by parent's helper, keeping
						    // NullHeight whole.
						    this.NullHeight = parent.IntegerValue((string)list[key]);
						    break;
					    case "UCTOP_checkBoxA60":                 // "Convert Null Height"
						    this.DXFZeroNullHeight = ((string)list[key] == "Y");
						    break;
					    case "UCTOP_textBoxD10":
						    this.PointNumberList = (string)list[key];
						    break;
					    case "UCTOP_textBoxD20":
						    this.PointHeightList = (string)list[key];
						    break;
					    case "UCTOP_textBoxD30":
						    this.PointCodeList = (string)list[key];
						    break;
					    case "UCTOPR_checkBoxC12":
						    this.JobSummaryOnNew = ((string)list[key] == "Y");
						    break;
					    case "UCTOC_textBoxD20":                // "Trk Pen Size"
						    // Parent's paper-distance value is cast down to float to fit
						    // TrackerPenWidth.
						    this.TrackerPenWidth = (float)parent.PaperDistanceValue((string)list[key]);
						    break;
					    case "UCTOT_checkBoxA20": // "New Point in Entities"
						    this.AllowNewPointsInEntitiesDefault = (string)list[key] == "Y";
						    break;
					    case "UCTOT_checkBoxA30": // "Point On New"
						    this.PointOnNew = ((string)list[key] == "Y");
						    break;
					    case "UCTOT_checkBoxA40":
						    // Sets the startup value and its session copy together, as Load does.
						    this.AllowDuplicatePointNosStartup = ((string)list[key] == "Y");
						    this.AllowDuplicatePointNos = AllowDuplicatePointNosStartup;
						    break;
					    case "UCTOT_checkBoxB10":      // "Traverse/Radiate"
						    this.TraverseRadiate = ((string)list[key] == "Y");
						    break;
					    case "UCTOT_checkBoxC10":      // "View Name"
						    this.ViewName = ((string)list[key] == "Y");
						    break;
					    case "UCTOT_checkBoxC20":      // "View DateTime"
						    // Inverted on purpose to match the v3 Load, which wrote the opposite
						    // of ViewDateTime under this key.
						    this.ViewDateTime = ((string)list[key] == "N");
						    break;
					    case "UCTOT_checkBoxC40":
						    this.ViewRestoreLayers = ((string)list[key] == "Y");
						    break;
				    }
			    }
			    catch
			    {
			    }
		    }
		    // Runs after every key has been tried and outside the try blocks, so it needs parent
		    // to be set.
		    parent.UpdateChild(this.GetType().ToString());
	    }
    #endregion
    }
}
