/*
 * Holds the shared names, keys, flag enums, lengths and unit factors for the MCD data, plus the
 * string tests built on them. Layer names and codes are classified by case-insensitive equality
 * with fixed names, by prefix keys such as __PL__ and OPERATOR_CONSOLE, or by reserved fragments
 * found anywhere in a name. Text entries carry a six-character __XX__ prefix, which the Get
 * helpers split into the full key, a two-letter attribute and the display text. The static MCD_
 * conversion factors, which SetConstants changes, scale line-symbol coordinates in MClinesym Load
 * and Save. Every member is static, so no per-instance state exists.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace File_MCD
{
    public class MC_Constants
    {
        /// <summary>
        /// Bit flags that combine with OR, so Opaque plus Framed is 0x6; Normal (0) means no flag
        /// is set.
        /// </summary>
        [global::System.Flags]
        public enum TextImageAttributeEnum
        {
            Normal = 0,
            MultiTouch = 0x1,
            Opaque = 0x2,
            Framed = 0x4,
            Multiline = 0x8,
            Sizable = 0x10,
            Hollow = 0x20,
            DrawBehind = 0x40,
            Locked = 0x80,
            Transparent = 0x100,
            LinkedChild = 0x200,
            LinkedParent = 0x400,
            Hidden = 0x800,
            Rotateable = 0x1000
        }

        /// <summary>
        /// Values run from 0 to 8 in rows bottom, centre, top, each row left to right. So value / 3
        /// gives the row and value % 3 the column; TopCentre is 7, row 2, column 1.
        /// </summary>
        public enum TextImageAnchorAttributeEnum
        {
            BottomLeft = 0,
            BottomCentre,
            BottomRight,
            CentreLeft,
            CentreCentre,
            CentreRight,
            TopLeft ,
            TopCentre ,
            TopRight 
        }

        public enum SymbolType
        {
            Symbol,
            Linestyle,
           ToolBarItem
        }

        public static string DGS_LAYER_CENTERLINE = "CENTERLINE";
        public static string DGS_LAYER_JOINANY = "JOINANY";
        public static string DGS_LAYER_JOINSQUARE = "JOINSQUARE";
        public static string DGS_LAYER_JOINANY_ZERO = "JOINANYZ";
        public static string DGS_LAYER_JOINSQUARE_ZERO = "JOINSQUAREZ";

        public static string DGS_LAYER_SETUP = "SETUP_POINT";
        public static string ConsoleLayerName = "OPERATOR_CONSOLE";

        /// <summary>
        /// Format string for numbered console layers: with 3 it gives OPERATOR_CONSOLE03, which
        /// still starts with ConsoleLayerName and so passes IsDGSLayer.
        /// </summary>
        public static string ViewOrKeyboardLayerName = "OPERATOR_CONSOLE{0:00}";

        public static string DGS_CODE_ZERO_POINT = "JZ";
        public static string DGS_CODE_CENTERLINE = "CENTLINE";
        public static string DGS_CODE_JOIN_SQUARE = "JS";
        public static string DGS_CODE_JOIN_ANY = "JA";
        public static string DGS_CODE_JOIN_SQUARE_ZERO = "JSZ";
        public static string DGS_CODE_JOIN_ANY_ZERO = "JAZ";
        public static string DGS_CODE_POINT_CROSS = "DGSPOINT";

        public static string DEFAULT_SYMBOL_NAME = "$$default.sym";
        public static string DEFAULT_STRING_NAME = "STRING";
        public static string DEFAULT_STRING_TYPE = "String";
        public static string DEFAULT_POINT_SEL_NAME = "PointSel";


        public const string BaseLayerName = "BASE";
        public const string BorderLayerName = "BORDER";

        public const string ANNOLayerName = "ANNO";
        public const string ANNOLayerNameBearing = "ANNOBRG";
        public const string ANNOLayerNameDistance = "ANNODST";

        public const int BaseLayerColour = 15;
        public static string UserName = "MCDDXF";

        public const string ImageKey = "__IMG__";
        public const string LayerKeyRangeV2 = "__RANGE__";
        /// <summary>
        /// A one-character key, so names built on it leave LayerNameLength minus 1, that is 20,
        /// characters for the user's part.
        /// </summary>
        public const string LayerKeyRange = "•";

        public const string BaseMinorContourLayerName = "_MMIN_";
        public const string BaseMajorContourLayerName = "_MMAJ_";
        public const string BaseTriangleLayerName = "_MTRI_";

        /// <summary>
        /// Stored as a ushort; LayerAttributeValid relies on every defined name here being at least
        /// seven characters long.
        /// </summary>
        [global::System.Flags]
        public enum LayerAttributeEnum : ushort
        {
            AllowAll = 0x00,
            NoPlotPointNo = 0x01,
            NoPlotPointCross = 0x02,
            NoPlotPointHeight = 0x04,
            NoPlotPointCode = 0x08,
            LayerInternal = 0x10,
            LayerAnnotation = 0x20,
            LayerLocked = 0x40,
            LayerFrozen = 0x80,
            LayerFilled = 0x100,
            LayerSmooth = 0x200
        }

        public const string LayerKeyPolyline = "__PL__";
        public const string LayerKeyJobHeader = "__JH__";

        /// <summary>
        /// Length of every __XX__ prefix below; GetTextAttribute, GetTextAttributeFullKey and
        /// GetDisplayText without a prefix cut the text at this offset.
        /// </summary>
        public const int TextAttributeLength = 6;
        public const string TextPrefix_PN = "__PN__";
        public const string TextPrefix_PL = "__PL__";
        public const string TextPrefix_PC = "__PC__";
        public const string TextPrefix_PT = "__PT__";
        public const string TextPrefix_PS = "__PS__";
        public const string TextPrefix_PF = "__PF__";
        public const string TextPrefix_FT = "__FT__";
        public const string TextPrefix_PX = "__PX__";
        public const string TextPrefix_JX = "__JX__";

        public const string PolylineType_TABLE = "Table";

        public const string MAJOR_LAYER = "DXF.Layer.MAJOR";
        public const string MINOR_LAYER = "DXF.Layer.MINOR";


        public const int TextStringFileLength = 60;

        /// <summary>
        /// Members take the byte values 0, 1 and 2 in declaration order; GetLatestVersion returns
        /// the highest.
        /// </summary>
        public enum VersionEnum : byte
        {
            Version_4,          // V4 original release - uses dummy bytes in Layers
            Version_50404,      // With dummy bytes changed to LayerAttributes
            Version_51000       // With delta count in MC_Text
        }




        public const string BusyKey = "__BUSY__";
        public const string FreeKey = "__FREE__";

        public const string XMLVersionKeyString_10 = "LandXML-1.0";
        public const string XMLVersionKeyString_11 = "LandXML-1.1";
        public const string XMLVersionKeyString_12 = "LandXML-1.2";
        public const int XMLCurrentVersion = 12;
        /// <summary>
        /// Set to the 1.2 key string, matching XMLCurrentVersion of 12.
        /// </summary>
        public const string XMLCurrentVersionKeyString = XMLVersionKeyString_12;


        /// <summary>
        /// Computed on each read, so with the default 21 it returns 20 and follows any later change
        /// to LayerNameLength. PointSelectionNameLength, by contrast, is fixed when the type
        /// initialises.
        /// </summary>
        public static int LayerUserNameLength
        {
            get
            {
                return LayerNameLength - LayerKeyRange.Length;
            }
        }

        //**********************************************************************************/
        /// <summary>
        /// Is a valid DGS Layer code - not to be confused with IsValidDGSLayerName
        /// </summary>
        public static bool IsDGSLayer(string layername)
        {
            if (!string.IsNullOrEmpty(layername))
            {
                // Matches the six DGS layer names and BASE ignoring case, plus any name beginning
                // with OPERATOR_CONSOLE. That prefix test is case-sensitive, so
                // "operator_console01" is not a DGS layer. Null or empty returns false.
                if (string.Compare(layername, DGS_LAYER_CENTERLINE, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(layername, DGS_LAYER_JOINANY, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(layername, DGS_LAYER_JOINSQUARE, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(layername, DGS_LAYER_JOINANY_ZERO, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(layername, DGS_LAYER_JOINSQUARE_ZERO, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(layername, DGS_LAYER_SETUP, StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(layername, MC_Constants.BaseLayerName, StringComparison.OrdinalIgnoreCase) == 0 ||
                    layername.StartsWith(MC_Constants.ConsoleLayerName)
                    )
                    return true;
            }

            return false;
        }


        public static bool IsDGSSetupLayer(string layername)
        {
            // Exact match with SETUP_POINT ignoring case; null or empty is false.
            if (!string.IsNullOrEmpty(layername) && string.Compare(layername, DGS_LAYER_SETUP, StringComparison.OrdinalIgnoreCase) == 0)
                return true;

            return false;
        }

        public static bool IsValidUserLayer(string layername)
        {
            // Only CENTERLINE, in any case, is refused; other DGS layers such as JOINANY, and null
            // or empty names, return true.
            if (!string.IsNullOrEmpty(layername) && string.Compare(layername, DGS_LAYER_CENTERLINE, StringComparison.OrdinalIgnoreCase) == 0)
                return false;

            return true;
        }

        public static bool IsValidDGSCode(string code)
        {
            if (!string.IsNullOrEmpty(code))
            {
                // Accepts seven codes ignoring case: JZ, DGSPOINT, JA, JS, JAZ, JSZ and CENTLINE.
                if (string.Compare(code, DGS_CODE_ZERO_POINT, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(code, DGS_CODE_POINT_CROSS, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(code, DGS_CODE_JOIN_ANY, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(code, DGS_CODE_JOIN_SQUARE, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(code, DGS_CODE_JOIN_ANY_ZERO, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(code, DGS_CODE_JOIN_SQUARE_ZERO, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(code, MC_Constants.DGS_CODE_CENTERLINE, StringComparison.OrdinalIgnoreCase) == 0
                    )
                    return true;
            }

            return false;
        }

        public static string[] GetDGSSquareCodesAndZero()
        {
            // Builds a new five-element array on each call; DGSPOINT and CENTLINE are not in it.
            return new string[]{ MC_Constants.DGS_CODE_JOIN_ANY,
                MC_Constants.DGS_CODE_JOIN_SQUARE,
                MC_Constants.DGS_CODE_JOIN_ANY_ZERO,
                MC_Constants.DGS_CODE_JOIN_SQUARE_ZERO,
                MC_Constants.DGS_CODE_ZERO_POINT};
        }

        public static bool IsDGSZeroCode(string code)
        {
            if (string.IsNullOrEmpty(code))
                return false;

            return string.Compare(code, MC_Constants.DGS_CODE_ZERO_POINT, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static bool IsDGSJoinAnyCode(string code)
        {
            return !string.IsNullOrEmpty(code) && string.Compare(code, DGS_CODE_JOIN_ANY, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static bool IsDGSPointCrossCode(string code)
        {
            return !string.IsNullOrEmpty(code) && string.Compare(code, DGS_CODE_POINT_CROSS, StringComparison.OrdinalIgnoreCase) == 0;
        }
        public static bool IsDGSKeepPointCode(string code)
        {
            // True for JZ or DGSPOINT in any case; the join codes return false.
            return !string.IsNullOrEmpty(code) && (string.Compare(code, MC_Constants.DGS_CODE_ZERO_POINT, StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(code, MC_Constants.DGS_CODE_POINT_CROSS, StringComparison.OrdinalIgnoreCase) == 0);
        }


        //**********************************************************************************/


        public static string GetContourLayerName(bool major)
        {
            // Returns the DXF.Layer.MAJOR or DXF.Layer.MINOR key, not the _MMAJ_ or _MMIN_ base
            // names.
            if (major) return MAJOR_LAYER;

            return MINOR_LAYER;
        }

        public static bool LayerAttributeValid(ushort data)
        {
            try
            {
                // Casting does not check the value. A flags enum's ToString lists names when every
                // set bit is defined, such as "LayerFilled, LayerSmooth" for 0x300 or "AllowAll"
                // for 0. It gives plain digits when an undefined bit is set, such as "1024" for
                // 0x400. A ushort has at most five digits, so a length under 7 comes only from
                // those numeric strings.
                MC_Constants.LayerAttributeEnum val = (MC_Constants.LayerAttributeEnum)data;

                if (val.ToString().Length < 7)
                    return false;

                return true;
            }
            catch { }

            return false;
        }


        public static byte GetLatestVersion()
        {
            byte ret = 0;

            // Enum.GetValues returns the members sorted by value, so the loop ends on the largest,
            // currently 2 for Version_51000.
            foreach (byte value in Enum.GetValues(typeof(MC_Constants.VersionEnum))) ret = value;

            return ret;
        }


        //**********************************************************************************/
        /// <summary>
        /// Test whether the layer name holds a key reserved by the datastore
        /// </summary>
        /// <returns>True if the name is reserved</returns>
        public static bool TestSystemLayerName(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                // The range key, the second reserved single character and the contour and triangle
                // keys match anywhere in the name, so "A_MTRI_B" is reserved. __JH__ must be the
                // whole name, ignoring case, whereas IsJobHeaderLayer accepts it as a prefix.
                if (name.Contains(MC_Constants.LayerKeyRange) ||
                    name.Any(value => value == '\u0095') ||
                name.Contains(BaseMinorContourLayerName) ||
                name.Contains(BaseMajorContourLayerName) ||
                name.Contains(BaseTriangleLayerName) ||
                string.Compare(name, LayerKeyJobHeader, true) == 0
                )
                    return true;
            }

            return false;
        }
        //**********************************************************************************/
        public static bool IsInternalLayer(string name) { return !string.IsNullOrEmpty(name) && name.ToUpper().StartsWith(LayerKeyPolyline); }
        //**********************************************************************************/
        public static bool IsJobHeaderLayer(string name) { return !string.IsNullOrEmpty(name) && name.ToUpper().StartsWith(LayerKeyJobHeader); }
        //**********************************************************************************/
        public static bool IsRangeLayer(string name) { return !string.IsNullOrEmpty(name) && name.ToUpper().StartsWith(LayerKeyRange); }
        //**********************************************************************************/
        public static bool IsPointSelectionNameValid(string name) { return !string.IsNullOrEmpty(name) && name.Length <= PointSelectionNameLength; }

        public static string GetValidPointSelectionName(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                // A 25-character name is cut to its first 20, the same PointSelectionNameLength
                // limit that IsPointSelectionNameValid checks; null or empty falls back to
                // PointSel.
                if (data.Length > PointSelectionNameLength)
                    return data.Substring(0, PointSelectionNameLength);
                else
                    return data;
            }

            return DEFAULT_POINT_SEL_NAME;
        }

        //**********************************************************************************/
        public static bool IsSystemLayerTriangles(string name)
        {
            bool ret = false;

            // A substring test anywhere in the name, the same test TestSystemLayerName applies.
            if (!string.IsNullOrEmpty(name) && name.Contains(BaseTriangleLayerName)) ret = true;

            return ret;
        }

        //**********************************************************************************/
        public static bool IsConsoleLayer(string layername) { return !string.IsNullOrEmpty(layername) && layername.StartsWith(MC_Constants.ConsoleLayerName); }
        //**********************************************************************************/
        public static bool IsXML(string key) { return !string.IsNullOrEmpty(key) && (key.StartsWith(TextPrefix_PX) || key.StartsWith(TextPrefix_JX) && key.Contains("<")); }

        //**********************************************************************************/ Look ahead for a code like 1SP
        public static bool IsCodeFromStation(string code)
        {
            if (string.IsNullOrEmpty(code))
                return false;

            string val = code.Trim();
            int iokay = 0;
            int ibad = 0;

            // Counts digits and other characters after trimming. A space ends the scan with true
            // once digits and nothing else have been seen, so "12 AB" is true. "12" is true at the
            // end, and "1A" is false because A counts as bad. In "A1 B" the space comes after a
            // bad character, so the scan continues and ends false.
            foreach (char v in val)
            {
                if (char.IsDigit(v))
                    ++iokay;
                else if (v == ' ')
                {
                    if (iokay > 0 && ibad == 0)
                        return true;
                }
                else
                    ++ibad;
            }

            return iokay > 0 && ibad == 0;
        }

        //**********************************************************************************/
        public static bool IsAttribute(string key, string data)
        {
            // A prefix test using the default culture-sensitive StartsWith; null or empty data is
            // false.
            return !string.IsNullOrEmpty(data) && data.StartsWith(key);
        }

        //**********************************************************************************/
        public static bool IsPolylineTable(string data)
        {
            return !string.IsNullOrEmpty(data) && data.StartsWith(PolylineType_TABLE);
        }
        //**********************************************************************************/
        public static bool IsPolyline(string data)
        {
            return !string.IsNullOrEmpty(data) && data.StartsWith(LayerKeyPolyline);
        }

        //**********************************************************************************/
        public static bool IsPolylineName(string text)
        {
            // text must not be null, since Contains on null throws NullReferenceException.
            return text.Contains(TextPrefix_PN);
        }
        //**********************************************************************************/
        public static bool IsPolylineControlText(string text)
        {
            // Tests the PC, PN, PT, PF, PS and FT prefixes and LayerKeyPolyline, whose value
            // equals TextPrefix_PL, anywhere in the text; __PX__ and __JX__ do not count.
            return text.Contains(TextPrefix_PC) || text.Contains(TextPrefix_PN) 
                || text.Contains(TextPrefix_PT) || text.Contains(TextPrefix_PF) 
                || text.Contains(TextPrefix_PS) || text.Contains(LayerKeyPolyline)
                || text.Contains(TextPrefix_FT);
        }
        //**********************************************************************************/
        public static string GetTextAttribute(string data)
        {
            string ret = data;

            // "__PN__Road" gives "Road". Text of six characters or fewer, or not starting with two
            // underscores, is returned unchanged, null included.
            if (!string.IsNullOrEmpty(data) && data.StartsWith("__") && data.Length > TextAttributeLength)
                return data.Substring(TextAttributeLength);

            return ret;
        }

        public static string GetTextAttributeFullKey(string data)
        {
            string ret = data;

            // Returns the first six characters, "__PN__" for "__PN__Road", under the same
            // conditions as GetTextAttribute. A bare "__PN__" comes back whole because it is not
            // longer than six.
            if (!string.IsNullOrEmpty(data) && data.StartsWith("__") && data.Length > TextAttributeLength)
                return data.Substring(0, TextAttributeLength);

            return ret;
        }

        //**********************************************************************************/
        public static string GetAttributeKey(string data)
        {
            // Here six characters are enough, so both "__PN__" and "__PN__Road" give "PN";
            // anything else gives ATTR.
            if (!string.IsNullOrEmpty(data) && data.StartsWith("__") && data.Length >= TextAttributeLength)
            {
                return data.Substring(2,2);
            }

            return "ATTR";

        }

        /*********************************************************************/
        public static void SetConstants(double mill,double draw)
        {
              // Sets the MCD_ pair read by MClinesym Load and Save; the MC_ fields and
              // MC_DRAWING_SCALE_ADJUST are not touched. The millimetre factor comes first in the
              // arguments.
              MCD_DRAWING_CONVERT = draw;
            MCD_MILLIMETRE_CONVERT = mill;
        }

        //**********************************************************************************/
        public static double MC_DRAWING_CONVERT = 1000.0;
        public static double MC_MILLIMETRE_CONVERT = 1000.0;
        /// <summary>
        /// Computed once at type initialisation as 1000.0 / 1000.0 = 1.0, and not recomputed if
        /// either field is later changed.
        /// </summary>
        public static double MC_DRAWING_SCALE_ADJUST = MC_DRAWING_CONVERT / MC_MILLIMETRE_CONVERT;

        //**********************************************************************************/
        // No prefix 
        public static string GetDisplayText(string data)
        {
            return GetDisplayText(data, string.Empty);
        }

        public static string GetDisplayText(string data,string prefix)
        {
            string ret = data;

            try
            {
                // A given prefix is cut by its length without checking that data starts with it,
                // so "__PN__Road" with prefix "__PN__" gives "Road", and data shorter than the
                // prefix throws and comes back unchanged. Without a prefix, only text starting __P
                // loses its six characters, so __JX__ text stays whole. Null data is returned as
                // null through the catch.
                if (!string.IsNullOrEmpty(prefix))
                    return data.Substring(prefix.Length); // Strip attribute prefix 

                else if (data.StartsWith("__P"))
                    return data.Substring(TextAttributeLength);
            }catch { }

            return ret;
        }

        public static double MCD_DRAWING_CONVERT = 1000.0;
        /// <summary>
        /// Default factor used by MClinesym: stored line coordinates are multiplied by it on load
        /// and divided by it on save.
        /// </summary>
        public static double MCD_MILLIMETRE_CONVERT = 1000.0;

        public static string FileNameJobData = "_jobdata";
        public static string FileNameAnnotate = "Annotate.ini";
        public static string DefaultKey = "$$DEFAULT";


        //**********************************************************************************/
        public static string DataRecorderNoCode = "NOMK";
        
        //**********************************************************************************/
        /// <summary>
        /// Default for merge files where all features are treated as point no only for anchors, points directly connected 
        /// are treated as one feature/line
        /// </summary>
        public static string DefaultDXFMergeCode = "DXFIN";

        

        //**********************************************************************************/
        public static int LayerNameLength = 21;
        
        /// <summary>
        /// Fixed at type initialisation as 21 - 1 = 20. This relies on LayerNameLength being
        /// declared above it, since static initialisers run in textual order.
        /// </summary>
        public static int PointSelectionNameLength = LayerNameLength - LayerKeyRange.Length;
        public static int PointCodeLength = 20; // can legally be 21 but hard limit in console and MP stops at 20 chars

        //**********************************************************************************/
        public static int LayerVisibleKey = 11;
        public static int LayerAllKey = 12;
        public static int LayerCurrentSelectionKey = 13;

    }


}
