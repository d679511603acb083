using System;
using System.Linq;
using JaltaRa;

namespace CommonSettings
{
    #region Constants

    /// <summary>
    /// Fixed lookup lists, unit key codes, enums and small checks shared across the settings code.
    /// The arrays are public static and not readonly, so any caller can change an entry for the
    /// whole process.
    /// </summary>
    public class CSconstants
    {
        // This needs to be updated if new functionality is added
        /// <summary>
        /// Drawing Save Dialogs
        /// </summary>
        public static string[] FileTypesDrawingSave = { ".MCD", ".DXF" };
        /// <summary>
        /// Backup Geometry etc
        /// </summary>
        public static string[] FileTypesGeometry = { ".SYM", ".XML", ".CSV", ".MCD", ".DXF", ".MCD$", ".DXF$" };
        /// <summary>
        /// Open Dialogs
        /// </summary>
        public static string[] FileTypesRead = { ".SYM", ".XML", ".CSV", ".MCD", ".DXF", ".JPG", ".PNG", ".GIF", ".PDF" };
        /// <summary>
        /// Clean up Dialogs
        /// </summary>
        public static string[] FileTypesReadPlusBackup = { ".SYM", ".XML", ".CSV", ".MCD", ".DXF", ".JPG", ".PNG", ".GIF", ".PDF", ".MCD$", ".DXF$" };
        /// <summary>
        /// DGS Tools
        /// </summary>
        public static string[] FileTypesDGSTools = { ".SYM" };
        /// <summary>
        /// MVC 3 Design Xml, Csv
        /// </summary>
        public static string[] FileTypesMergeData = { ".CSV", ".XML" };
        /// <summary>
        /// Tool Sub Directory
        /// </summary>
        public static string[] DGSToolFolders =
        {
            "tooleditconfig", 
            "tools", 
            "toolsboring", 
            "toolsother", 
            "toolspartingoff", 
            "toolsthreading", 
            "toolsturning"
        };
        /// <summary>
        /// Tool EDit Folders
        /// </summary>
        public static string[] DGSToolEditFolders =
        {
            "approachangle",
            "cuttingedge",
            "insertshape",
            "name",
            "noseradius",
            "version"
        };

        /// <summary>
        /// Values in this list MUST Be in Older order as the PaperSizesPortrait
        /// </summary>
        public static string[] PaperTypes =
        {
            "A0", "A1", "A2", "A3", "A4", "A5", "A6", "A7", "A8", "A9", "A10",
            "LETTER", "LEGAL",
            "C0", "C1", "C2", "C3", "C4", "C5", "C6", "C7", "C8" 

            } ;

        /// <summary>
        /// Each entry is the portrait width x height in millimetres for the PaperTypes entry at the
        /// same index, e.g. index 4 "A4" pairs with "210 x 297". Adding or reordering an entry in
        /// one array without the other shifts every later pairing.
        /// </summary>
        public static string[] PaperSizesPortrait =
        { 
          "841 x 1189", "594 x 841", "420 x 594", "297 x 420", "210 x 297","148 x 210", "105 x 148", "74 x 105", "52 x 74", "37 x 52", "26 x 37",
          @"216 x 279", @"216 x 356",  // Letter, Legal Portrait 85 x 11 in 
            "917 x 1297", "648 x 917", "458 x 648", "324 x 458", "229 x 324",
            "162 x 229", "114 x 162", "81 x 114", "57 x 81"
        };
        /// <summary>
        /// Index 0 is portrait and index 1 is landscape.
        /// </summary>
        public static string[] PaperOrientations =
        {
            "PORTRAIT", "LANDSCAPE"
        };


        #region Conversion constants

        // Used to convert from Mill/Lathe/CS all to Mini
        /// <summary>
        /// Metres
        /// </summary>
        public static double MCD_DRAWING_CONVERT = 1000;

        /// <summary>
        /// Millimetres
        /// </summary>
        public static double MCD_MILLIMETRE_CONVERT = 1000;

        /// <summary>
        /// Scale for udpate
        /// </summary>
        public static double MCD_SCALE_ADJUST = MCD_DRAWING_CONVERT / MCD_MILLIMETRE_CONVERT;

        /// <summary>
        /// Set the conversion values and recalculate the scale adjustment
        /// </summary>
        public static void SetConstants(double mill, double draw)
        {
            // Setting draw and mill together keeps MCD_SCALE_ADJUST current. With mill = 1000 and
            // draw = 1 the adjustment becomes 0.001. A mill value of zero gives Infinity or NaN
            // here, not an exception, because this is double division.
            MCD_DRAWING_CONVERT = draw;
            MCD_MILLIMETRE_CONVERT = mill;
            // MCD_SCALE_ADJUST is only recalculated here. Assigning either field directly leaves
            // it stale.
            MCD_SCALE_ADJUST = MCD_DRAWING_CONVERT / MCD_MILLIMETRE_CONVERT;
        }
        #endregion

        #region Enums

        /// <summary>
        /// Unit Key Codes used in drawing setting files
        /// </summary>
        public static string DISTANCE_KEY_METRE = "Metre";
        /// <summary>
        /// These strings are written as keys in drawing setting files, so changing their text stops
        /// older files from matching.
        /// </summary>
        public static string DISTANCE_KEY_MILLIMETRE = "Millimetre";
        public static string DISTANCE_KEY_FEET = "Feet";
        public static string DISTANCE_KEY_INCH = "Inch";

        /// <summary>
        /// Like the distance keys, these bearing key strings are matched against stored files and
        /// must keep their exact text.
        /// </summary>
        public static string BEARING_KEY_DMS = "DMS";
        public static string BEARING_KEY_GONS = "GONS";
        public static string BEARING_KEY_QUAD = "QUAD";
        public static string BEARING_KEY_DEC = "DEC";

            /// <summary> 
        /// #1.000 Code Manages Names of Drawing Types
        /// </summary> 
        public enum SpecialNameGroup
        {
            /// <summary> 
            /// 0 No code Exists
            /// </summary> 
            None = 0,

            /// <summary> 
            /// 1.001 - 1.099 For CmnTEXT 
            /// </summary> 
            TextStyle = 100,
            /// <summary> 
            /// 
            /// 1.101 - 1.199 for polylines
            /// 
            /// 
            /// </summary> 
            PolylineType = 200
        }

        /// <summary> 
        /// #2.000 for MCAD
        /// #1.401 for Additinal MCAD folders
        /// Geometry Key Types to Identify Polylines
        /// Startup Chicks are Geometry
        /// </summary> 
        public enum KeyTypes   // Stored in Polygon KeyType and Annotation Key Types:   i.e. Must be less than 1000.
        {
            // Done to ease reading with dialog connected via Spread
            // When Spread has Activated or New Row, Key value changes
            // When Spread Leave Row, key is locked. 
            // The leave Spread does not transfer values to the data.
            // Being Unsigned some type issues can arise when using negative values for no key,
            // in this case, it is automatically reset to zero (0) when negative on reading.

            KeyNone = 0,

            // Geoemetry Polylines  -  Serialise with generic XML and specific text annotations.
            // See Geometry for Conversions from Version ?. MCD: v1.2 to ????

            // Normal Closed Polyline replaces, Smooth Flag etc. at a later date.  It mirrors MCAD.
            KeyStringName = 101,
            /// <summary>
            /// These numbers are stored in data, so an existing member must keep its value. Per the
            /// note above, new values must stay below 1000.
            /// </summary>
            KeyStringArea = 102,
            KeyStringLength = 103,
            KeyStringChainage = 104,

            KeyStringInterval = 105,
            KeyStringTinable = 106,
            KeyStringBoundaryInternal = 107,
            KeyStringBoundaryExternal = 108,

            KeyStringDrawCross = 109,
            KeyAnnotateString = 110,
            KeyFilledPolygon = 111,
            KeyFillColour = 112,
            KeyFillType = 113,
            KeySmooth = 114,

            // Inclusively Between: Annotation Bearings/Distance Keys
            KeyAnnotationStart = 200,
            /// <summary>
            /// Members from KeyAnnotationStart through KeyAnnoBearingEnd (200 to 210 inclusive)
            /// count as bearing annotations in IsBearingAnnotation. A new bearing key must fall
            /// inside that range.
            /// </summary>
            KeyAnnoBearingA = 201,  // Nav
            KeyAnnoBearingB = 202,  // Lot/.IJ etc.
            KeyAnnoBearingC = 203,  // Miss
            KeyAnnoBearing = 204,  // Unspecified, could be selected or prompted
            KeyAnnoBearingEnd = 210,
            /// <summary>
            /// From 211 up, keys are annotations but not bearings. They still lie within
            /// KeyAnnotationStart..KeyAnnotationEnd.
            /// </summary>
            KeyAnnoDistance = 211,
            KeyAnnoArc = 212,
            KeyAnnoRadius = 213,
            KeyAnnoShortKeyTable = 221,	// Short Keys shown in a table.
            KeyAnnoShortKeyLine = 222,	// Short Keys shown near the previous and next point.
            KeyAnnotationEnd = 299,

            // Inclusively Between: DGS Projects - not saved as mcd - bring the corresponding window/sym in
            KeyDgsStart = 300,
            /// <summary>
            /// DGS keys lie inclusively between KeyDgsStart (300) and KeyDGSEnd (399).
            /// </summary>
            KeyDgsXSign = 301,
            KeyDgsXValue = 302,
            KeyDgsYSign = 303,
            KeyDgsYValue = 304,
            KeyDgsZSign = 305,
            KeyDgsZValue = 306,
            KeyDgsSawLength = 307,
            KeyDgsSawWidth = 308,
            KeyDgsToolPrompt = 310,
            KeyDGSFileNewOpen1 = 311,       
            KeyDGSFileNewOpen2 = 312,
            KeyDGSFileTool1 = 313,           
            KeyDGSFileTool2 = 314,
            KeyDGSReadoutTCMD = 320,
            KeyDGSReadoutQB = 321,
            KeyDGSReadoutQD = 322,
            KeyDGSReadoutQDX = 323,
            KeyDGSReadoutQDY = 324,
            KeyDGSReadoutQDZ = 325,
            KeyDGSReadoutQDXSign = 326,
            KeyDGSReadoutQDYSign = 327,
            KeyDGSReadoutQDZSign = 328,
            KeyDGSReadoutOffset = 329,
            KeyDGSReadoutOffsetSign = 330,
            KeyDGSSetupCircleNumber = 331,
            KeyDGSSettingTickX = 332,
            KeyDGSSettingTickY = 333,
            KeyDGSSettingTickZ = 334,
            KeyDGSFileName = 335,
            KeyDGSTextKeyboard = 336,   // We can create Drawings as well. VB: 6848
            KeyDGSTextInputA = 337,     // No Mechanism to Specify ATC Values
            KeyDGSTextInputB = 338,
            KeyDGSReadoutRPM = 339,
            KeyDGSBuild = 340,	// Internal Use: Failure to Include this will mean redundant records.
            KeyDGSEnd = 399,

            // Server Coordinate Notifications
            KeyUser901 = 901,
            /// <summary>
            /// Values 901 to 910 stay below the 1000 limit stated on KeyTypes.
            /// </summary>
            KeyUser902 = 902,
            KeyUser903 = 903,
            KeyUser904 = 904,
            KeyUser905 = 905,
            KeyUser906 = 906,
            KeyUser907 = 907,
            KeyUser908 = 908,
            KeyUser909 = 909,
            KeyUser910 = 910
        }

        /// <summary> 
        /// Types of objects with no displayed values
        /// </summary> 
        public enum KeyTypesNoDisplay
        {
            /// <summary>
            /// Each value here equals the same-named member of KeyTypes, so a key can be cast
            /// between the two enums. Keep them in step.
            /// </summary>
            KeyNone = 0,
            KeyStringTinable = 106,
            KeyStringBoundaryInternal = 107,
            KeyStringBoundaryExternal = 108,
            KeyStringDrawCross = 109,
            KeyAnnotateString = 110,

            KeyAnnoShortKeyTable = 221,	// Short Keys shown in a table.
            KeyAnnoShortKeyLine = 222,	// Short Keys shown near the previous, next point.
        }


        /// <summary> 
        /// Machine Codes Types  - Used for Div and Directories Setup
        /// </summary> 
        public enum MachineType
        {
            /// <summary>
            /// The default is Mill, not None, when GetMachineType does not recognise the name.
            /// </summary>
            None = 0,
            Mill,
            Lathe,
            CutStation,
        }

        /// <summary> 
        /// Used to Identify the Tick Timer Objects
        /// Need an Array to Reference easily on the tick
        /// </summary> 
        public enum TickTimerType
        {
            /// <summary>
            /// NoOfTickTimers must stay last, because its value (4) is the count of timers above it
            /// and is used to size the array.
            /// </summary>
            SleepStart = 0,
            HotSpotTimerStart,
            HotSpotTimerEnd,
            CrashVertexRelease,
            /// <summary>
            /// The names the cut indicator uses: the hot spot start and end ticks, and the delay
            /// before a crash vertex is released.
            /// </summary>
            HotSpot = HotSpotTimerStart,
            Crash = HotSpotTimerEnd,
            Delay = CrashVertexRelease,
            NoOfTickTimers,
        }

        public enum ViewSettingsEdit
        {
            /// <summary>
            /// Values 0, 1 and 2 may be combined or compared as numbers elsewhere, so keep them
            /// explicit.
            /// </summary>
            NoChanges = 0,  // There are No Changes
            FilePreviewBitmap = 1,  // The File Changes
            DgsDrawFunction = 2,    // DGS Funcitonality Changed and Highlight features
            Save = FilePreviewBitmap    // the name the file preview tool uses for its preset
        }

        //#2.201  Fields   // Converts text answers to valid data fields for 10 character keyboard[title bar].
        /// <summary> 
        /// Length of Fields
        /// </summary> 
        public enum FieldLength
        {
            /// <summary> 
            /// none
            /// </summary> 
            NoLength = 0,
            /// <summary> 
            /// Layer Name 
            /// </summary> 
            LayerName = 20,
            /// <summary> 
            /// 60
            /// </summary> 
            TextString = 60,
        }

        #endregion  enums

        #region Constants Used for Miscellaneous Items

        /// <summary> 
        /// JobSettings 
        /// </summary> 
        public static string XmlElementName_JobSettings = "JobSummary";  // Top of Geometry and other files used in the system
        /// <summary> 
        /// txt
        /// </summary> 
        public static string XmlElementName_TextXML = "txt";

        /// <summary> 
        /// Fixed Values used for Bird View in Line Settings
        /// </summary> 
        public static double DOUBLE_HIGH_VALUE = 999999999D;
        /// <summary>
        /// This pair of sentinel values brackets any real coordinate, so they work as starting
        /// values for min/max searches.
        /// </summary>
        public static double DOUBLE_LOW_VALUE = -999999999D;

        /// <summary>
        /// Default Pen Width
        /// </summary>
        public static float THIN_PEN_WIDTH = 0.1F;
        /// <summary>
        /// Number of Feedback Readouts
        /// </summary>
        public static int NUMBER_OF_READOUTS = 9;

        // Ortho settings
        /// <summary>
        /// Ortho Bearing Snap fixed direction
        /// </summary>
        public static double ORTHO_SNAP_BEARING_TOLERANCE = 10;
        /// <summary>
        /// Angle of the Ortho Snap after a specific Point
        /// </summary>
        public static double ORTHO_SNAP_SCREEN_POINT_TOLERANCE = 15;

        #endregion mini constants

        #region Checks

        /// <summary>
        /// True when the key is within the bearing annotation range
        /// </summary>
        public static bool IsBearingAnnotation(int key)
        {
            // This is inclusive at both ends: 200 and 210 are true, while 211 (KeyAnnoDistance) is
            // false. Reserved gaps such as 205 to 209 also return true.
            return key >= (int)KeyTypes.KeyAnnotationStart && !(key > (int)KeyTypes.KeyAnnoBearingEnd);
        }

        public static bool IsValidXMLText(string stringData)
        {
            return IsValidXML(stringData, XmlElementName_TextXML);
        }

        public static bool IsValidXMLJobSettings(string stringData)
        {
            return IsValidXML(stringData, XmlElementName_JobSettings);
        }

        /// <summary>
        /// Simple check that the text looks like an xml element of the given name
        /// </summary>
        public static bool IsValidXML(string stringData, string elementName)
        {
            // This is a text check only, not a parse. It needs a leading "<" and some ">".
            if (!string.IsNullOrEmpty(stringData) && stringData.Contains("<") && stringData.Contains(">") && stringData.StartsWith("<"))
            {
                // Any "/>" anywhere passes, even when the element name does not match. So "<a/>"
                // is accepted for any elementName.
                if (stringData.Contains("</" + elementName + ">") || stringData.Contains("/>"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the extension (with or without a dot) matches one of the list
        /// </summary>
        private static bool IsExtensionInList(string[] extensions, string extWithOrWithoutDot)
        {
            // Null or empty input is never in any list.
            if (!string.IsNullOrEmpty(extWithOrWithoutDot))
            {
                foreach (string extension in extensions)
                {
                    if (string.Compare(extension, extWithOrWithoutDot, StringComparison.OrdinalIgnoreCase) == 0)
                        return true;
                    // This second comparison lets "dxf" match ".DXF". A value like "..DXF" does
                    // not match.
                    if (string.Compare(extension, "." + extWithOrWithoutDot, StringComparison.OrdinalIgnoreCase) == 0)
                        return true;
                }
            }
            return false;
        }

        public static bool IsExtensionGeometry(string stringData)
        {
            return IsExtensionInList(FileTypesGeometry, stringData);
        }

        public static bool IsExtensionDrawingSave(string extWithOrWithoutDot)
        {
            return IsExtensionInList(FileTypesDrawingSave, extWithOrWithoutDot);
        }

        /// <summary>
        /// Machine type from its name, Mill when not recognised
        /// </summary>
        public static MachineType GetMachineType(string data)
        {
            // Null or empty falls through to Mill.
            if (!string.IsNullOrEmpty(data))
            {
                if (string.Compare(data, "lathe", StringComparison.OrdinalIgnoreCase) == 0)
                    return MachineType.Lathe;
                // Only the exact word "cut" matches, ignoring case. "CutStation" returns Mill.
                if (string.Compare(data, "cut", StringComparison.OrdinalIgnoreCase) == 0)
                    return MachineType.CutStation;
            }
            return MachineType.Mill;
        }

        public static bool IsDGSToolExtension(string stringData)
        {
            return IsExtensionInList(FileTypesDGSTools, stringData);
        }

        public static bool IsFileExtensionMergeType(string stringData)
        {
            return IsExtensionInList(FileTypesMergeData, stringData);
        }

        #endregion Checks
    }
    #endregion Constants
}
