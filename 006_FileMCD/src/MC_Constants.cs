/*
 * Gathers the layer names, point codes, text prefixes, flag enums and unit factors used with
 * layers, points and texts. Static tests classify a layer name, code or text by comparing it with
 * these values. Most name and code tests ignore case and return false on null or empty input. The
 * prefix and substring tests are case-sensitive unless they upper-case the input first. Many
 * values are mutable static fields, so their defaults hold only until something assigns them.
 */
using System;


namespace File_MCD
{
    public class MC_Constants
    {
        public static string DGS_LAYER_CENTERLINE = "CENTERLINE";
        public static string DGS_LAYER_JOINANY = "JOINANY";
        public static string DGS_LAYER_JOINSQUARE = "JOINSQUARE";
        public static string DGS_LAYER_JOINANY_ZERO = "JOINANYZ";
        public static string DGS_LAYER_JOINSQUARE_ZERO = "JOINSQUAREZ";
        public static string DGS_LAYER_SETUP = "SETUP_POINT";
        public const string BaseLayerName = "BASE";
        public const string BorderLayerName = "BORDER";
        public const string ANNOLayerName = "ANNO";
        public const string ANNOLayerNameBearing = "ANNOBRG";
        public const string ANNOLayerNameDistance = "ANNODST";

        public static string ConsoleLayerName = "OPERATOR_CONSOLE";
        /// <summary>
        /// Composite format for numbered console layers. string.Format with 5 gives
        /// OPERATOR_CONSOLE05, which still starts with ConsoleLayerName and so passes
        /// IsConsoleLayer and IsDGSLayer.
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


        public static string UserName = "MCDDXF";
        public static string DefaultKey = "$$DEFAULT";
        public const int BaseLayerColour = 15;
        public const string ImageKey = "__IMG__";
        public const string LayerKeyRangeV2 = "__RANGE__";

        public const string LayerKeyRange = "•";


        public const string BaseMinorContourLayerName = "_MMIN_";
        public const string BaseMajorContourLayerName = "_MMAJ_";
        public const string BaseTriangleLayerName = "_MTRI_";
        public const string LayerKeyPolyline = "__PL__";
        public const string LayerKeyJobHeader = "__JH__";
        public static string DataRecorderNoCode = "NOMK";
        public static string DefaultDXFMergeCode = "DXFIN";
        /// <summary>
        /// Mutable. PointSelectionNameLength reads it once at type initialisation, while
        /// LayerUserNameLength reads it on every call.
        /// </summary>
        public static int LayerNameLength = 21;

        /// <summary>
        /// Static fields initialise in text order, so this sees 21 and becomes 20. Moved above
        /// LayerNameLength, it would read 0 and become -1.
        /// </summary>
        public static int PointSelectionNameLength = LayerNameLength - LayerKeyRange.Length;

        /// <summary>
        /// Equals PointSelectionNameLength by default, but tracks any later change to
        /// LayerNameLength.
        /// </summary>
        public static int LayerUserNameLength
        {
            get
            {
                return  LayerNameLength - LayerKeyRange.Length;
            }
         }

        public const int TextAttributeLength = 6;

        public static int PointCodeLength = 20;

        /// <summary>
        /// True for the six DGS layer names and BASE compared without case, or for any name
        /// starting with OPERATOR_CONSOLE in exact case. Null and empty give false.
        /// </summary>
        public static bool IsDGSLayer(string layername)
        {
            if (!string.IsNullOrEmpty(layername))
            {
                if (string.Compare(layername, DGS_LAYER_CENTERLINE, StringComparison.OrdinalIgnoreCase) == 0 ||
             string.Compare(layername, DGS_LAYER_JOINANY, StringComparison.OrdinalIgnoreCase) == 0 ||
             string.Compare(layername, DGS_LAYER_JOINSQUARE, StringComparison.OrdinalIgnoreCase) == 0 ||
             string.Compare(layername, DGS_LAYER_JOINANY_ZERO, StringComparison.OrdinalIgnoreCase) == 0 ||
             string.Compare(layername, DGS_LAYER_SETUP, StringComparison.OrdinalIgnoreCase) == 0 ||
             string.Compare(layername, DGS_LAYER_JOINSQUARE_ZERO, StringComparison.OrdinalIgnoreCase) == 0 ||
             (string.Compare(layername, BaseLayerName, StringComparison.OrdinalIgnoreCase) == 0) ||
              layername.StartsWith(ConsoleLayerName))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Case-insensitive match against SETUP_POINT alone.
        /// </summary>
        public static bool IsDGSSetupLayer(string layername)
        {
            if (!string.IsNullOrEmpty(layername) &&
              string.Compare(layername, DGS_LAYER_SETUP, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rejects only CENTERLINE in any case; null and empty names count as valid.
        /// </summary>
        public static bool IsValidUserLayer(string layername)
        {
            if (!string.IsNullOrEmpty(layername) &&
              string.Compare(layername, DGS_LAYER_CENTERLINE, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return false;
            }

            return true;
        }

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

        /// <summary>
        /// Accepts the seven DGS point codes, ignoring case.
        /// </summary>
        public static bool IsValidDGSCode(string code)
        {
            if (!string.IsNullOrEmpty(code))
            {
                if (string.Compare(code, DGS_CODE_ZERO_POINT, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(code, DGS_CODE_POINT_CROSS, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(code, DGS_CODE_JOIN_ANY, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(code, DGS_CODE_JOIN_SQUARE, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(code, DGS_CODE_JOIN_ANY_ZERO, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(code, DGS_CODE_JOIN_SQUARE_ZERO, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(code, DGS_CODE_CENTERLINE, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a new array on each call, so callers may change it. CENTLINE and DGSPOINT are
        /// not included.
        /// </summary>
        public static string[] GetDGSSquareCodesAndZero()
        {
            return new[] {DGS_CODE_JOIN_ANY, DGS_CODE_JOIN_SQUARE,
                DGS_CODE_JOIN_ANY_ZERO, DGS_CODE_JOIN_SQUARE_ZERO, DGS_CODE_ZERO_POINT};
        }

        public static bool IsDGSZeroCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }

            return string.Compare(code, DGS_CODE_ZERO_POINT, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static bool IsDGSJoinAnyCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }

            return string.Compare(code, DGS_CODE_JOIN_ANY, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static bool IsDGSPointCrossCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }

            return string.Compare(code, DGS_CODE_POINT_CROSS, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// True for JZ or DGSPOINT in any case.
        /// </summary>
        public static bool IsDGSKeepPointCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }

            return (string.Compare(code, DGS_CODE_ZERO_POINT, StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(code, DGS_CODE_POINT_CROSS, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Returns the MAJOR_LAYER or MINOR_LAYER key declared at the end of the class.
        /// </summary>
        public static string GetContourLayerName(bool major)
        {
            if (major)
                return MAJOR_LAYER;//major
            return MINOR_LAYER;//minor
        }

        /// <summary>
        /// Relies on enum ToString. A value made only of defined bits gives names: 0 gives
        /// AllowAll, and 3 gives NoPlotPointNo, NoPlotPointCross. Both pass the length check. Any
        /// undefined bit makes ToString return the number itself, at most five digits for a ushort.
        /// For example, 1024 is shorter than 7 and gives false.
        /// </summary>
        public static bool LayerAttributeValid(ushort data)
        {
            try
            {
                string layerData = ((LayerAttributeEnum)data).ToString();
                if (layerData.Length < 7)
                    return false;

                return true;
            }
            catch
            {
            }

            return false;
        }


        [Flags]
        public enum LayerAttributeEnum : ushort
        {
            /* Flags To Apply As Layer Attributes */
            AllowAll = 0x0000000,
            NoPlotPointNo = 0x00000001,
            NoPlotPointCross = 0x00000002,
            NoPlotPointHeight = 0x00000004,
            NoPlotPointCode = 0x00000008,
            LayerInternal = 0x00000010,
            LayerAnnotation = 0x00000020,
            LayerLocked = 0x00000040,
            LayerFrozen = 0x00000080,
            LayerFilled = 0x00000100,
            LayerSmooth = 0x00000200
            /* Flags To Apply As Layer Attributes */
        }

        // The layer attribute bits as plain numbers, for MClayer.attribute.
        public const ushort ATTRIBUTE_LAYER_NOPLOTPOINTNUMBER = (ushort)LayerAttributeEnum.NoPlotPointNo;
        public const ushort ATTRIBUTE_LAYER_NOPLOTPOINTCROSS = (ushort)LayerAttributeEnum.NoPlotPointCross;
        public const ushort ATTRIBUTE_LAYER_NOPLOTPOINTHEIGHT = (ushort)LayerAttributeEnum.NoPlotPointHeight;
        public const ushort ATTRIBUTE_LAYER_NOPLOTPOINTCODE = (ushort)LayerAttributeEnum.NoPlotPointCode;
        public const ushort ATTRIBUTE_LAYER_ANNOTATION = (ushort)LayerAttributeEnum.LayerAnnotation;

        /// <summary>
        /// Plotting line width of a new layer, in millimetres.
        /// </summary>
        public const double DEFAULT_LINE_WIDTH = 0.25;

        // Prefixes of the internal texts that hold a polyline layer's attributes.
        public const string LAYER_NAME = TextPrefix_PN;
        public const string LAYER_TYPE = TextPrefix_PT;
        public const string LAYER_POLYLINE = TextPrefix_PL;
        public const string PREFIX_POLYLINE_LAYERNAME = TextPrefix_PL;
        public const string LAYER_CODES = TextPrefix_PC;
        public const string LAYER_FILLEDCOLOUR = TextPrefix_PF;
        public const string LAYER_FILLEDTYPE = TextPrefix_FT;
        public const string TEXT_XML = TextPrefix_PX;

        public const string NO_DATA = "No Data";

        /// <summary>
        /// Tool kinds of the job wizard pages; Layer has the value of DrawToolType.LayerEdit.
        /// </summary>
        public enum TypeOfTool
        {
            Layer = 2
        }

        /// <summary>
        /// Enum.GetValues returns the values sorted by magnitude, so the loop ends on the largest,
        /// 0x02. An empty enum would give 0.
        /// </summary>
        public static byte GetLatestVersion()
        {
            byte value = 0;
            foreach (byte v in Enum.GetValues(typeof(VersionEnum)))
            {
                value = v;
            }
            return value;
        }

        public enum VersionEnum : byte
        {
            Version_4 = 0x0,
            Version_50404 = 0x01,
            Version_51000 = 0x02,
        }

        [Flags]
        public enum TextImageAttributeEnum
        {
            Normal = 0x00000000,
            MultiTouch = 0x00000001,
            Opaque = 0x00000002,
            Framed = 0x00000004,
            Multiline = 0x00000008,
            Sizable = 0x00000010,
            Hollow = 0x00000020,
            DrawBehind = 0x00000040,
            Locked = 0x00000080,
            Transparent = 0x00000100,
            LinkedChild = 0x00000200,
            LinkedParent = 0x00000400,
            Hidden = 0x000000800,
            Rotateable = 0x000001000,
            Contour = 0x000002000,
            ForceSmall = 0x000004000
        }

        /* Text Image Anchor Attributes Mapping */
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

        public enum SymbolType
        {
            Symbol = 0,
            Linestyle = 1,
            ToolBarItem = 2
        }

        /// <summary>
        /// The substring tests are case-sensitive. The job header key is compared without case and
        /// must equal the whole name. Null and empty give false.
        /// </summary>
        public static bool TestSystemLayerName(string name)
        {

            if (!string.IsNullOrEmpty(name))
            {
                if (name.Contains(LayerKeyRange) || name.Contains(BaseMinorContourLayerName) ||
                    name.Contains(BaseMajorContourLayerName) || name.Contains(BaseTriangleLayerName) ||
                    string.Compare(name, MC_Constants.LayerKeyJobHeader, true) == 0)
                {
                    return true;
                }
            }

            return false;


        }

        /// <summary>
        /// Upper-cases before the prefix test, so __pl__ also matches.
        /// </summary>
        public static bool IsInternalLayer(string name)
        {

            if (!string.IsNullOrEmpty(name))
            {
                if (name.ToUpper().StartsWith(LayerKeyPolyline))
                {
                    return true;
                }

            }

            return false;

        }

        /// <summary>
        /// Same upper-cased prefix test, with the job header key.
        /// </summary>
        public static bool IsJobHeaderLayer(string name)
        {

            if (!string.IsNullOrEmpty(name))
            {
                if (name.ToUpper().StartsWith(LayerKeyJobHeader))
                {
                    return true;
                }

            }

            return false;

        }

        public static bool IsRangeLayer(string name)
        {

            if (!string.IsNullOrEmpty(name))
            {
                if (name.ToUpper().StartsWith(LayerKeyRange))
                {
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Reads the third character of the colour padded to three digits. Traced: 121 gives '1',
        /// which sets pointsAndLayers false and returns true. 32 becomes 032 and gives '2',
        /// returning true with true. 5 becomes 005, which returns false and leaves pointsAndLayers
        /// true from the first line.
        /// </summary>
        public static bool GetPointsAndLayers_RangeLayer(int color, ref bool pointsAndLayers)
        {
            pointsAndLayers = true;
            
            string second_char = color.ToString("000");
            if (second_char.Substring(2, 1) == "1")
            {
                pointsAndLayers = false;
            }
            else if (second_char.Substring(2, 1) == "2")
            {
                pointsAndLayers = true;
            }else{
            return false;
            }
            return true;
        }

        /// <summary>
        /// Null, empty and names longer than PointSelectionNameLength (20 by default) are rejected.
        /// </summary>
        public static bool IsPointSelectionNameValid(string name)
        {
            if (string.IsNullOrEmpty(name) || (name.Length > PointSelectionNameLength))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Truncates to PointSelectionNameLength characters; null or empty input gives the default
        /// selection name.
        /// </summary>
        public static string GetValidPointSelectionName(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                if (data.Length > PointSelectionNameLength)
                {
                    return data.Substring(0, PointSelectionNameLength);
                }

                return data;
            }

            return DEFAULT_POINT_SEL_NAME;

        }


        public static bool IsSystemLayerTriangles(string name)
        {
            bool isTriangleLayer = false;
            if (!string.IsNullOrEmpty(name))
            {
                if (name.Contains(MC_Constants.BaseTriangleLayerName))
                {
                    isTriangleLayer = true;
                }
            }

            return isTriangleLayer;
        }
        /// <summary>
        /// The same case-sensitive prefix test that IsDGSLayer applies.
        /// </summary>
        public static bool IsConsoleLayer(string layername)
        {
            if (!string.IsNullOrEmpty(layername))
            {
                return layername.StartsWith(MC_Constants.ConsoleLayerName);
            }

            return false;
        }

        /// <summary>
        /// __PX__ keys count as XML outright, __JX__ keys only when they also contain '&lt;'.
        /// </summary>
        public static bool IsXML(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {

                if (key.StartsWith(TextPrefix_PX) || (key.StartsWith(TextPrefix_JX) && key.Contains("<")))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Trims, then scans. A space after at least one digit, with no other character seen yet,
        /// returns true at once, so 12 AB is true. Otherwise every character must be a digit.
        /// Traced: 12 gives true, while A12 and 1A give false.
        /// </summary>
        public static bool IsCodeFromStation(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }

            string trimedCode = code.Trim();
            int digits = 0;
            int otherChars = 0;
            foreach (char c in trimedCode)
            {
                if (char.IsDigit(c))
                {
                    digits++;
                }
                else if (c == ' ')
                {
                    if (digits > 0 && otherChars == 0)
                    {
                        return true;
                    }
                }
                else
                {
                    otherChars++;
                }
            }

            return digits > 0 && otherChars == 0;
        }

        /// <summary>
        /// Case-sensitive prefix test of data against key; null or empty data gives false.
        /// </summary>
        public static bool IsAttribute(string key, string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                if (data.StartsWith(key))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Case-sensitive test for texts starting with Table.
        /// </summary>
        public static bool IsPolylineTable(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                if (data.StartsWith(PolylineType_TABLE))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsPolyline(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                if (data.StartsWith(LayerKeyPolyline))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Throws NullReferenceException on null text, as IsPolylineControlText does.
        /// </summary>
        public static bool IsPolylineName(string text)
        {
            return text.Contains(TextPrefix_PN);
        }

        /// <summary>
        /// Searches anywhere in the text, not only at its start. __PS__ and __FT__ count here, but
        /// __PX__ and __JX__ do not.
        /// </summary>
        public static bool IsPolylineControlText(string text)
        {

            return text.Contains(TextPrefix_PC)
            || text.Contains(TextPrefix_PN)
            || text.Contains(TextPrefix_PT)
            || text.Contains(TextPrefix_PF)
            || text.Contains(TextPrefix_PS)
            || text.Contains(LayerKeyPolyline)
            || text.Contains(TextPrefix_FT);
        }

        /// <summary>
        /// Strips the six-character key from texts that start with two underscores and are longer
        /// than the key. Traced: __PN__Road gives Road. Shorter or unprefixed texts, null included,
        /// come back unchanged.
        /// </summary>
        public static string GetTextAttribute(string data)
        {
            string ret = data;
            if(!string.IsNullOrEmpty(data))
            {
                if(data.StartsWith("__")&&data.Length>TextAttributeLength)
                {
                    return data.Substring(TextAttributeLength);
                }
            }

            return ret;
        }

        /// <summary>
        /// Counterpart of GetTextAttribute: __PN__Road gives __PN__.
        /// </summary>
        public static string GetTextAttributeFullKey(string data)
        {
            string ret = data;
            if (!string.IsNullOrEmpty(data))
            {
                if (data.StartsWith("__") && data.Length > TextAttributeLength)
                {
                    return data.Substring(0,TextAttributeLength);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the two characters after the leading underscores, so __PN__ gives PN. Unlike the
        /// two methods above, it accepts a bare six-character key. It falls back to ATTR.
        /// </summary>
        public static string GetAttributeKey(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                if (data.StartsWith("__") && data.Length >= TextAttributeLength)
                {
                    return data.Substring(2, 2);
                }
            }

            return "ATTR";
        }



        public static double MC_DRAWING_CONVERT = 1000;
        public static double MC_MILLIMETRE_CONVERT = 1000;
        /// <summary>
        /// Evaluated once at type initialisation, giving 1000 / 1000 = 1. SetConstants changes only
        /// the MCD_ fields, so this value never follows it.
        /// </summary>
        public static double MC_DRAWING_SCALE_ADJUST = MC_DRAWING_CONVERT / MC_MILLIMETRE_CONVERT;
        public static double MCD_DRAWING_CONVERT = 1000;
        public static double MCD_MILLIMETRE_CONVERT = 1000;

        public const string XMLVersionKeyString_10 = "LandXML-1.0";
        public const string XMLVersionKeyString_11 = "LandXML-1.1";
        public const string XMLVersionKeyString_12 = "LandXML-1.2";
        public const int XMLCurrentVersion = 12;
        public const string XMLCurrentVersionKeyString = "LandXML-1.2";

        /// <summary>
        /// The millimetre factor comes first and the drawing factor second.
        /// </summary>
        public static void SetConstants(double mill, double draw)
        {
           MCD_DRAWING_CONVERT = draw; MCD_MILLIMETRE_CONVERT = mill;
        }

        public static string GetDisplayText(string data)
        {
            return GetDisplayText(data, "");
        }


        /// <summary>
        /// A non-empty prefix is cut off by its length without checking that data starts with it.
        /// Without a prefix, texts starting with __P lose their first six characters. Null or
        /// too-short data throws inside the try and is returned as given.
        /// </summary>
        public static string GetDisplayText(string data, string prefix)
        {
            string ret = data;
            {
                try
                {
                    if (!string.IsNullOrEmpty(prefix))
                    {
                        return data.Substring(prefix.Length);
                    }
                    else if (data.StartsWith("__P"))
                    {
                        return data.Substring(TextAttributeLength);
                    }
                }
                catch
                {
                }
            }
            return ret;
        }

        public static string FileNameJobData = "_jobdata";
        public static string FileNameAnnotate = "Annotate.ini";
        public const string BusyKey = "__BUSY__";
        public const string FreeKey = "__FREE__";

        public const string MAJOR_LAYER = "DXF.Layer.MAJOR";
        public const string MINOR_LAYER = "DXF.Layer.MINOR";

        public static int LayerVisibleKey = 11;
        public static int LayerAllKey = 12;
        public static int LayerCurrentSelectionKey = 13;
        public const int TextStringFileLength = 60;

    }
}
