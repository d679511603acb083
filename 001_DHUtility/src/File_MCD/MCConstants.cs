/*
 * Holds the shared constants for the drawing file format: enums for layer, version and text-image
 * attributes, reserved layer names, and six-character text prefixes of the form "__XX__". The
 * static helpers test strings against those values. The layer-name tests use Contains, so a
 * reserved key anywhere in a name matches, while the attribute helpers check prefixes and split a
 * "__XX__" key from its payload. The two conversion factors are static fields rather than
 * constants, so SetConstants can replace them for the whole process.
 */
using System;
using System.Linq;

namespace File_MCD
{
    public class MCconstants
    {
        /// <summary>
        /// Each flag is a distinct power of two in a ushort, so flags can be combined; AllowAll is
        /// the zero value with no flag set.
        /// </summary>
        [Flags]
        public enum LayerAttributeEnum : ushort
        {
            AllowAll = 0,
            NoPlotPointNo = 1,
            NoPlotPointCross = 2,
            NoPlotPointHeight = 4,
            NoPlotPointCode = 8,
            LayerInternal = 16,
            LayerAnnotation = 32,
            LayerLocked = 64,
            LayerFrozen = 128,
            LayerFilled = 256,
            LayerSmooth = 512,
        }

        /// <summary>
        /// Backed by byte; GetLatestVersion returns the largest defined value, so a later version
        /// needs a higher number than the existing ones.
        /// </summary>
        public enum VersionEnum : byte
        {
            Version_4 = 0,
            Version_50404 = 1,
            Version_51000 = 2,
        }
        public enum SymbolType
        {
            Symbol,
            Linestyle
        }
        public const string BaseLayerName = "BASE";
        public const string BorderLayerName = "BORDER";
        public const string ConsoleLayerName = "OPERATOR_CONSOLE";
        public const string ConsoleMenuLayerName = "OPERATOR_CONSOLE2";
        public const int BaseLayerColour = 15;
        public const string ImageKey = "__IMG__";

        /// <summary>
        /// These reserved keys are matched as substrings by the layer-name tests below, so any
        /// layer whose name contains one of them counts as reserved.
        /// </summary>
        public const string LayerKeyRange = "__RANGE__";
        public const string BaseMinorContourLayerName = "_MMIN_";
        public const string BaseMajorContourLayerName = "_MMAJ_";
        public const string BaseTriangleLayerName = "_MTRI_";
        /// <summary>
        /// LayerKeyPolyline has the same value as TextPrefix_PL, so IsPolyline and
        /// IsPolylineControlText also match text carrying that prefix.
        /// </summary>
        public const string LayerKeyPolyline = "__PL__";
        public const string LayerKeyJobHeader = "__JH__";
        /// <summary>
        /// These are static rather than const so SetConstants can overwrite the 1000.0 defaults; a
        /// change affects every later reader in the process.
        /// </summary>
        public static double MCD_DRAWING_CONVERT = 1000.0;
        public static double MCD_MILLIMETRE_CONVERT = 1000.0;
        /// <summary>
        /// This is the length of a full key such as "__PN__", and GetTextAttribute and
        /// GetTextAttributeFullKey split a string at this index.
        /// </summary>
        public const int TextAttributeLength = 6;

        public const String TextPrefix_PN = "__PN__";
        public const String TextPrefix_PL = "__PL__";
        public const String TextPrefix_PC = "__PC__";
        public const String TextPrefix_PT = "__PT__";
        public const String TextPrefix_PS = "__PS__";
        public const String TextPrefix_PF = "__PF__";
        public const String TextPrefix_FT = "__FT__";
        public const String TextPrefix_PX = "__PX__";
        public const String TextPrefix_JX = "__JX__";
        public const string PolylineType_TABLE = "Table";

        public const Int32 TextStringFileLength = 60;

        public const String BusyKey = "__BUSY__";
        public const String FreeKey = "__FREE__";

        public const string XMLVersionKeyString_10 = "LandXML-1.0";
        public const string XMLVersionKeyString_11 = "LandXML-1.1";
        public const string XMLVersionKeyString_12 = "LandXML-1.2";
        /// <summary>
        /// XMLCurrentVersion and XMLCurrentVersionKeyString both refer to the 1.2 entry and must be
        /// changed together.
        /// </summary>
        public const int XMLCurrentVersion = 12;
        public const string XMLCurrentVersionKeyString = XMLVersionKeyString_12;


        /// <summary>
        /// Returns true only when every set bit is a defined flag. The cast never throws; ToString
        /// on a [Flags] value gives the flag names joined by commas, or the bare number when some
        /// bit has no name. Every name has at least 8 characters, while a ushort prints as at most
        /// 5 digits, so the length test tells the two apart: 0 gives "AllowAll" (true), 3 gives two
        /// names (true), and 1024 gives "1024" (false).
        /// </summary>
        public static bool LayerAttributeValid(ushort data)
        {
            try
            {
                var dt = (LayerAttributeEnum)data;
                var k = dt.ToString();
                if (k.Length >= 7) return true;
            }
            catch { }
            return false;
        }
        [FlagsAttribute]
        public enum TextImageAttributeEnum
        {
            Normal = 0,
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
        }
        /// <summary>
        /// The values follow a 3x3 grid as row * 3 + column, with row 0 at the bottom and column 0
        /// at the left; for example, TopCentre is 2 * 3 + 1 = 7.
        /// </summary>
        public enum TextImageAnchorAttributeEnum
        {
            BottomLeft = 0,
            BottomCentre = 1,
            BottomRight = 2,
            CentreLeft = 3,
            CentreCentre = 4,
            CentreRight = 5,
            TopLeft = 6,
            TopCentre = 7,
            TopRight = 8,
        }
        /// <summary>
        /// Enum.GetValues returns the values sorted by magnitude, so the loop keeps the largest
        /// one, which is 2 (Version_51000) with the current members.
        /// </summary>
        public static byte GetLatestVersion()
        {
            byte latestVersion = 0;
            foreach (var k in Enum.GetValues(typeof(VersionEnum)))
            {
                latestVersion = (byte)k;
            }
            return latestVersion;
        }
        /// <summary>
        /// Matches any of the four reserved keys as a case-sensitive substring; a null or empty
        /// name gives false.
        /// </summary>
        public static bool TestSystemLayerName(string name)
        {
            bool boo = false;
            if (!string.IsNullOrEmpty(name))
            {
                if (name.Contains(LayerKeyRange) ||
                   name.Contains(BaseMinorContourLayerName) ||
                   name.Contains(BaseMajorContourLayerName) ||
                   name.Contains(BaseTriangleLayerName)
                   )
                {
                    boo = true;
                }
            }
            return boo;

        }
        public static bool IsSystemLayerTriangles(string name)
        {
            bool boo = false;
            if (!string.IsNullOrEmpty(name))
            {
                if (name.Contains(BaseTriangleLayerName)) boo = true;
            }
            return boo;
        }
        public static bool TestInternalLayerName(string name)
        {
            bool boo = false;
            if (!string.IsNullOrEmpty(name))
            {
                if (name.Contains(LayerKeyPolyline))
                {
                    boo = true;
                }
            }
            return boo;
        }
        /// <summary>
        /// Uses an exact, case-sensitive comparison, unlike the substring tests above.
        /// </summary>
        public static bool IsConsoleLayer(string layername)
        {
            if (layername == ConsoleLayerName || layername == ConsoleMenuLayerName) return true;
            else return false;
        }
        public static bool IsXML(string key)
        {
            return key.StartsWith(TextPrefix_PX);
        }
        /// <summary>
        /// Returns true when the trimmed code has at least one digit and nothing but digits and
        /// spaces: "12 34" gives true, "12A" gives false, and a blank code gives false.
        /// Char.IsDigit also accepts non-ASCII decimal digits.
        /// </summary>
        public static bool IsCodeFromStation(string code)
        {
            if (!string.IsNullOrEmpty(code))
            {
                string cleaned = code.Trim();
                int numCount = 0;
                int notNumCount = 0;
                foreach (Char c in cleaned)
                {
                    if (Char.IsDigit(c)) numCount++;
                    else if(c != ' ') notNumCount++;
                }
                return numCount > 0 && (notNumCount == 0);
            }
            else return false;
        }
        public static bool IsAttribute(string key, string data)
        {
            if (!string.IsNullOrEmpty(data)) return data.StartsWith(key);
            else return false;
        }
        public static bool IsPolylineTable(string data)
        {
            if (!string.IsNullOrEmpty(data)) return data.StartsWith(PolylineType_TABLE);
            else return false;
        }
        public static bool IsPolyline(string data)
        {
            if (!string.IsNullOrEmpty(data)) return data.StartsWith(LayerKeyPolyline);
            else return false;
        }
        /// <summary>
        /// Both text helpers search anywhere in text and need it to be non-null.
        /// </summary>
        public static bool IsPolylineName(string text)
        {
            return text.Contains(TextPrefix_PN);
        }
        public static bool IsPolylineControlText(string text)
        {
            return text.Contains(TextPrefix_PC) ||
                text.Contains(TextPrefix_PN) ||
                text.Contains(TextPrefix_PT) ||
                text.Contains(TextPrefix_PS) ||
                text.Contains(LayerKeyPolyline);
        }

        /// <summary>
        /// Strips the six-character key and returns the rest, so "__PN__Road1" gives "Road1". Input
        /// that is empty, lacks the leading "__", or is no longer than the key (such as "__PN__"
        /// alone) comes back unchanged.
        /// </summary>
        public static string GetTextAttribute(string data)
        {
            string boo = data;
            if (!string.IsNullOrEmpty(data))
            {
                if (data.StartsWith("__"))
                {
                    if (data.Length > TextAttributeLength)
                    {
                        return data.Substring(TextAttributeLength);
                    }
                }
            }
            return boo;
        }
        /// <summary>
        /// Returns the key part instead, so "__PN__Road1" gives "__PN__"; input of six characters
        /// or fewer, or without "__", is returned as it is.
        /// </summary>
        public static string GetTextAttributeFullKey(string data)
        {
            string boo = data;
            if (!string.IsNullOrEmpty(data))
            {
                if (data.StartsWith("__"))
                {
                    if (data.Length > TextAttributeLength)
                    {
                        return data.Substring(0, TextAttributeLength);
                    }
                }
            }
            return boo;
        }

        /// <summary>
        /// Returns the two letters between the underscores, so "__PN__" and "__PN__Road1" both give
        /// "PN". Unlike the two helpers above, it accepts an exact six-character input. It returns
        /// "ATTR" when the input lacks the "__" prefix or is shorter than six characters.
        /// </summary>
        public static string GetAttributeKey(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                if ((data.StartsWith("__"))&&(data.Length >= TextAttributeLength))
                {
                    return data.Substring(2, 2);
                }
            }
            return "ATTR";
        }
        /// <summary>
        /// Updates the attribute constant values from a single location on app start up
        /// </summary>
        /// <param name="mill">Millimetre Constant</param>
        /// <param name="draw">Drawing Constant</param>
        public static void SetConstants(double mill, double draw)
        {
            MCconstants.MCD_DRAWING_CONVERT = draw;
            MCconstants.MCD_MILLIMETRE_CONVERT = mill;
        }
    }
}
