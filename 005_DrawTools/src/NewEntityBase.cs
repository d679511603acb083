/*
 * Holds the working state that a drawing tool carries while it creates an entity: the toolbar
 * strings, a flat key/value PointData array, the code, height and contour flags, and layer and
 * symbol data. Store writes named entries into PointData and the getters read them back, so a
 * stored HeightRule decides how GetHeight turns Height and HeightDelta into the final height. The
 * CalculateHeight overloads fill Height from a DTM, from a grade off one point, or by
 * interpolating between two points, and GetHeight should be read after them. SetFieldCodeLayer and
 * AddUpdateSymbol use the drawing area to map codes to layers and to register symbols in the job.
 * While ArcCentrePointOrSkipHeight is true, most getters ignore PointData and return the defaults.
 */
using System;
using System.Collections.Generic;

using ControlBase;
using JaltaRa;
using File_MCD;

using static File_MCD.MC_Constants;

namespace DrawTools
{
    /// <summary>
    /// Its only IDisposable work is dropping the two string arrays; the other fields, including the
    /// shared references, are left as they are.
    /// </summary>
    public class NewEntityBase : IDisposable
    {
        /// <summary>
        /// Set by Dispose(bool) so a second Dispose call skips the cleanup block.
        /// </summary>
        protected bool disposed = false;

        /// <summary>
        /// Length of PointData: five fixed key/value pairs fill indices 0 to 9, and custom keys
        /// share the pairs from 10 to 19.
        /// </summary>
        protected const int pointsize = 20;

        protected CommonSettings.CurrentSettings pgmset;
        /// <summary>
        /// Maps a code to the layer id that SetFieldCodeLayer got for it; it stays null until the
        /// first SetFieldCodeLayer call.
        /// </summary>
        protected Dictionary<string, long> CodeLayers;
        /// <summary>
        /// Built once by SetUtilityData and used by AddUpdateSymbol to turn an input string into a
        /// field symbol code.
        /// </summary>
        protected CommonSettings.Utility_Data ud;

        // is used to store data from toolbar
        public string[] ToolData;

        // is used to store data from drawing
        public string[] PointData;

        /// <summary>
        /// Returned by GetCode when PointData has no "Code" entry or when
        /// ArcCentrePointOrSkipHeight is set.
        /// </summary>
        public string DefaultCode = "POINT";
        public bool LineOrArc = true; // false is arc;

        public object CurrentTool;
        /// <summary>
        /// Written by Store("Point", ...): an empty value sets it to 0, and a value that does not
        /// parse as uint leaves it unchanged.
        /// </summary>
        public uint NextPointNo;

        public bool UseToolBar;
        public bool JumpToToolBar;
        /// <summary>
        /// When true, GetCode, GetHeight, IsContourable and the overwrite checks return defaults,
        /// and the CalculateHeight overloads do nothing.
        /// </summary>
        public bool ArcCentrePointOrSkipHeight;
        public bool UseFieldCodeLayer;
        public double XY01;
        public double XY02;
        public double Offset; // is used from OffsetTool
        public bool ArcReversed; // is used from ArcTool, initial North->South (false), South->North (true)
        public long LayerID = -1; // is used to Add/Check code layer
        public bool UseContourable = true;
        public bool UnSelect = true;
        public bool LayerUnSelectCurrent;
        /// <summary>
        /// LayerID, LastLayer, LineOrArc, LayerUnSelectCurrent, EntitySelect and ReloadJobSymbols
        /// are not carried over by Copy.
        /// </summary>
        public bool EntitySelect; // is used from AddPointTool

        // this value is based on file units (e.g. mt)
        public float Height;
        public float HeightDelta;
        public float DefaultHeight;
        /// <summary>
        /// Once true, GetHeight returns pgmset.NULLHeightWorld whatever Height holds; only
        /// CalculateHeightAtGrade, the grade branch of CalculateHeight and Copy set it back to
        /// false.
        /// </summary>
        public bool NullHeight;

        public bool DefaultContourable;

        public bool PreviewMode;

        public bool CreateDrawEntities = true;
        public bool ReloadJobSymbols;
        public bool IsDGS;

        public int PointHits;
        public int SymbolIndex;
        public long LastLayer;

        public ListEntityBase CodeListEntity;

        /// <summary>
        /// Starts with an empty PointData and with the default height taken from the settings' null
        /// height.
        /// </summary>
        public NewEntityBase(CommonSettings.CurrentSettings set)
        {
            pgmset = set;
            Initial();
        }

        /// <summary>
        /// Does not call Initial, so PointData and ToolData exist only if the source has them.
        /// </summary>
        public NewEntityBase(NewEntityBase data)
        {
            // for ESI
            Copy(data);
        }

        /// <summary>
        /// The toolbar strings are copied into a new array, so the caller can keep refilling its
        /// own array while the mouse moves.
        /// </summary>
        public NewEntityBase(CommonSettings.CurrentSettings set, string[] data, string dftcode, object tool)
        {
            pgmset = set;
            // the string[] data is duplicated, and can be reused during mouse moving
            ToolData = new string[data.Length];
            int i = 0;
            foreach (var str in data)
            {
                ToolData[i++] = str;
            }

            Initial();

            DefaultCode = dftcode;
            CurrentTool = tool;
        }

        /// <summary>
        /// Both constructors that take settings depend on this; pgmset must be set first, because
        /// it supplies DefaultHeight.
        /// </summary>
        private void Initial()
        {
            PointData = new string[pointsize];
            DefaultHeight = pgmset.NULLHeightWorld;
        }

        /// <summary>
        /// CodeLayers, ToolData and PointData get new containers, so later Store calls on either
        /// object do not affect the other; pgmset, ud, CurrentTool and CodeListEntity stay shared
        /// references.
        /// </summary>
        public void Copy(NewEntityBase data)
        {
            pgmset = data.pgmset;
            if (data.CodeLayers != null)
            {
                CodeLayers = new Dictionary<string, long>(16);
                foreach (var key in data.CodeLayers.Keys)
                {
                    CodeLayers.Add(key, data.CodeLayers[key]);
                }
            }

            // the string[] data is duplicated, and can be reused during mouse moving
            if (data.ToolData != null)
            {
                ToolData = new string[data.ToolData.Length];
                int i = 0;
                foreach (var str in data.ToolData)
                {
                    ToolData[i] = str;
                    i++;
                }
            }

            // is used to store data from drawing
            if (data.PointData != null)
            {
                PointData = new string[data.PointData.Length];
                int i = 0;
                foreach (var str in data.PointData)
                {
                    PointData[i] = str;
                    i++;
                }
            }

            CurrentTool = data.CurrentTool;
            DefaultCode = data.DefaultCode;
            NextPointNo = data.NextPointNo;
            UseToolBar = data.UseToolBar;
            JumpToToolBar = data.JumpToToolBar;
            ArcCentrePointOrSkipHeight = data.ArcCentrePointOrSkipHeight;
            UseFieldCodeLayer = data.UseFieldCodeLayer;
            XY01 = data.XY01;
            XY02 = data.XY02;
            Offset = data.Offset;
            ArcReversed = data.ArcReversed;
            Height = data.Height;
            HeightDelta = data.HeightDelta;
            DefaultHeight = data.DefaultHeight;
            NullHeight = data.NullHeight;
            DefaultContourable = data.DefaultContourable;
            UseContourable = data.UseContourable;
            UnSelect = data.UnSelect;
            PreviewMode = data.PreviewMode;
            CreateDrawEntities = data.CreateDrawEntities;
            IsDGS = data.IsDGS;
            PointHits = data.PointHits;
            SymbolIndex = data.SymbolIndex;
            CodeListEntity = data.CodeListEntity;
            ud = data.ud;
        }
        public void Dispose()
        {
            // Run cleanup code.
            // Take yourself off the Finalization queue
            // to prevent finalization code for this object
            // from executing a second time.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// After cleanup PointData is null, so GetStringData returns null for every key and Store
        /// writes nothing, since the resulting exception is caught inside Store.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    try
                    {
                        ToolData = null;
                        PointData = null;
                    }
                    catch
                    {
                    }
                }
            }
            disposed = true;
        }

        /// <summary>
        /// Prepares the object for a new code: height goes back to the null height and the symbol
        /// and hit counters go back to zero, but the PointData entries are kept.
        /// </summary>
        public void Initial(string code)
        {
            UseFieldCodeLayer = false;
            DefaultCode = code;
            Height = pgmset.NULLHeightWorld;
            UnSelect = true;
            PointHits = 0;
            SymbolIndex = 0;
        }

        /// <summary>
        /// Builds ud only once, from the DefaultCode current at the first call; later changes to
        /// DefaultCode do not rebuild it.
        /// </summary>
        public void SetUtilityData()
        {
            // code used as base for codelayer and stay unmodified even when drawing/edit is pending on a comment command
            if (pgmset != null && ud == null)
            {
                ud = new CommonSettings.Utility_Data(pgmset.GetFieldSettings, DefaultCode);
            }
        }

        /// <summary>
        /// The code layer applies only after SetFieldCodeLayer has turned UseFieldCodeLayer on and
        /// registered a layer for the current GetCode() result; in every other case the given layer
        /// id comes back unchanged.
        /// </summary>
        public long GetFieldCodeLayer(long layerid)
        {
            if (UseFieldCodeLayer && CodeLayers != null && CodeLayers.ContainsKey(GetCode()))
            {
                return CodeLayers[GetCode()];
            }
            return layerid;
        }

        /// <summary>
        /// The first call creates the map and loads all symbol types before any layer is looked up;
        /// a repeated code replaces its stored layer id instead of adding a duplicate key.
        /// </summary>
        public void SetFieldCodeLayer(DrawAreaControl drawArea, string code)
        {
            UseFieldCodeLayer = true;
            DefaultCode = code;
            if (CodeLayers == null)
            {
                CodeLayers = new Dictionary<string, long>(16);
                drawArea.SymMng.Load(SymbolType.All);
            }
            var id = drawArea.CreateGetNewLayerFromCode(code);
            if (CodeLayers.ContainsKey(code))
            {
                CodeLayers[code] = id;
            }
            else
            {
                CodeLayers.Add(code, id);
            }
        }

        /// <summary>
        /// With resetHeight false, Height keeps any value computed earlier.
        /// </summary>
        public void Reset(bool unselect, bool resetHeight)
        {
            UnSelect = unselect;
            if (resetHeight)
            {
                Height = DefaultHeight;
            }
        }

        public void SetPointData(double xy01, double xy02)
        {
            XY01 = xy01;
            XY02 = xy02;
        }

        /// <summary>
        /// Also stores HeightRule "2", so GetHeight then returns this height plus HeightDelta
        /// instead of the default.
        /// </summary>
        public void SetPointData(double xy01, double xy02, float height)
        {
            SetPointData(xy01, xy02);
            Height = height;
            Store("HeightRule", "2");
        }

        // point data in PointData array

        public string GetCode()
        {
            // Arc centre points always take the default code and ignore any code stored for the
            // drawn point.
            if (ArcCentrePointOrSkipHeight)
            {
                return DefaultCode;
            }

            var str = GetStringData("Code");
            if (!string.IsNullOrEmpty(str))
            {
                return str;
            }

            return DefaultCode;
        }

        /// <summary>
        /// Unlike GetCode, this does not look at ArcCentrePointOrSkipHeight, so it can report a
        /// stored code while GetCode returns the default.
        /// </summary>
        public bool IsCode()
        {
            if (!string.IsNullOrEmpty(GetStringData("Code")))
            {
                return true;
            }

            return false;
        }

        public bool AllowDuplicatePoints()
        {
            if (ArcCentrePointOrSkipHeight)
            {
                return false;
            }

            var str = GetStringData("AllowDuplicatePoints");
            // The flag counts only when its text is "true" in any letter case; any other text, or
            // no entry, means false.
            if (!string.IsNullOrEmpty(str) && str.ToLower() == "true")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Calls GetHeight, which may set NullHeight as a side effect.
        /// </summary>
        public bool IsHeight()
        {
            if (SurveyMaths.isequal(GetHeight(), pgmset.NULLHeightWorld))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// With no HeightRule entry the result is DefaultHeight; otherwise the rule picks the
        /// source, e.g. rule "2" with Height 10 and HeightDelta 0.5 gives 10.5.
        /// </summary>
        public float GetHeight()
        {
            var height = DefaultHeight;

            if (ArcCentrePointOrSkipHeight)
            {
                return height;
            }

            var str = GetStringData("HeightRule");
            if (!string.IsNullOrEmpty(str))
            {
                switch (str)
                {
                    // Rule "0" means no height: with contour use on it forces the null height, and
                    // otherwise it falls back to DefaultHeight.
                    case "0":
                        if (UseContourable)
                        {
                            NullHeight = true;
                        }
                        else
                        {
                            height = DefaultHeight;
                        }
                        break;
                    // Rule "1" reads the typed "Height" text through pgmset.HeightValue and adds
                    // HeightDelta; blank text gives DefaultHeight, and text that throws while
                    // being read gives the null height.
                    case "1":
                        var height1 = GetStringData("Height");
                        if (!string.IsNullOrEmpty(height1))
                        {
                            height1 = height1.Trim();
                        }
                        try
                        {
                            if (string.IsNullOrEmpty(height1))
                            {
                                height = DefaultHeight;
                            }
                            else
                            {
                                height = (float)pgmset.HeightValue(height1.Trim());
                                height += HeightDelta;
                            }
                        }
                        catch
                        {
                            NullHeight = true;
                        }
                        break;
                    // Rules "2", "3" and any unknown rule all use the Height field, which the
                    // CalculateHeight overloads or SetPointData have filled.
                    case "2":
                        height = Height + HeightDelta;
                        break;
                    case "3":
                        height = Height + HeightDelta;
                        break;
                    default:
                        height = Height + HeightDelta;
                        break;
                }
            }

            // Checked after the switch, so a NullHeight already set by an earlier call also
            // overrides the value just computed.
            if (NullHeight)
            {
                return pgmset.NULLHeightWorld;
            }

            return height;
        }

        public bool IsContourable()
        {
            // With contour handling off, or for arc centre points, any stored "Contourable" entry
            // is ignored.
            if (ArcCentrePointOrSkipHeight || !UseContourable)
            {
                return DefaultContourable;
            }

            var str = GetStringData("Contourable");
            if (!string.IsNullOrEmpty(str) && str.ToLower() == "true")
            {
                return true;
            }
            return DefaultContourable;
        }

        /// <summary>
        /// True if any one of the three point flags is set.
        /// </summary>
        public bool OverWrite()
        {
            if (ArcCentrePointOrSkipHeight)
            {
                return false;
            }

            return (OverWritePoint() || OverWritePointAttributes() || AllowDuplicatePoints());
        }

        public bool OverWritePoint()
        {
            if (ArcCentrePointOrSkipHeight)
            {
                return false;
            }

            var str = GetStringData("OverWritePoint");
            if (!string.IsNullOrEmpty(str) && str.ToLower() == "true")
            {
                return true;
            }

            return false;
        }

        public bool OverWritePointAttributes()
        {
            if (ArcCentrePointOrSkipHeight)
            {
                return false;
            }

            var str = GetStringData("OverWritePointAttributes");
            if (!string.IsNullOrEmpty(str) && str.ToLower() == "true")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fixed keys always go to their own slot, so storing one again replaces its value; e.g.
        /// "Code" writes the key to index 8 and the value to 9.
        /// </summary>
        public void Store(string func, string data)
        {
            var num = -1;
            try
            {
                switch (func)
                {
                    // Besides storing the text, this also sets NextPointNo; a value that fails
                    // uint.Parse throws, so neither NextPointNo nor PointData changes.
                    case "Point":
                        num = 0;
                        if (!string.IsNullOrEmpty(data))
                        {
                            NextPointNo = uint.Parse(data);
                        }
                        else
                        {
                            NextPointNo = 0;
                        }
                        break;
                    case "HeightRule":
                        num = 2;
                        break;
                    case "Height":
                        num = 4;
                        break;
                    case "Contourable":
                        num = 6;
                        break;
                    case "Code":
                        num = 8;
                        break;
                    // Any other key takes the first pair from index 10 whose key slot is empty; it
                    // does not look for an earlier entry with the same key, and when all five
                    // pairs are full num stays -1 and nothing is stored.
                    default:
                        for (var i = 10; i < PointData.Length; i = i + 2)
                        {
                            if (string.IsNullOrEmpty(PointData[i]))
                            {
                                num = i;
                                break;
                            }
                        }
                        break;
                }

                // The upper bound keeps num + 1 inside the 20-entry array, so the highest key slot
                // is 18.
                if (num > -1 && num < (pointsize - 1))
                {
                    PointData[num] = func;
                    PointData[num + 1] = data;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds the "Ex" suffix to the first toolbar string only once, so calling it again leaves
        /// the string as it is.
        /// </summary>
        public void SetEx()
        {
            if ((ToolData != null) && ToolData.Length > 0)
            {
                if (!ToolData[0].EndsWith("Ex"))
                {
                    ToolData[0] = ToolData[0] + "Ex";
                }
            }
        }

        /// <summary>
        /// Returns the element right after the first element equal to the key, or null when there
        /// is no match or PointData is null or empty.
        /// </summary>
        private string GetStringData(string func)
        {
            if (PointData != null && PointData.Length > 0)
            {
                for (int i = 0; i < PointData.Length; i++)
                {
                    if (PointData[i] == func)
                    {
                        return PointData[i + 1];
                    }
                }
            }

            return null;
        }

        // Height         - file units (e.g. mt) - world units (e.g. m)

        public void CalculateHeight(DrawAreaControl drawArea, double east, double north)
        {
            if (ArcCentrePointOrSkipHeight)
            {
                return;
            }

            var str = GetStringData("HeightRule");
            if (str == "2")
            {
                var h = (float)drawArea.GetPointHeightFromDTM(east, north);
                if (!SurveyMaths.isequal(h, pgmset.NULLHeightWorld))
                {
                    Height = h;
                }
            }
        }

        /// <summary>
        /// Passes a zero height delta and applyDelta false, so the copy-from-point branch is
        /// skipped and only rule "3" has an effect.
        /// </summary>
        public void CalculateHeight(DrawAreaControl drawArea, MCfilept mcPointFrom, double distance)
        {
            CalculateHeight(drawArea, mcPointFrom, distance, 0);
        }

        /// <summary>
        /// Looks up the point by number and passes applyDelta true; when no point is found, nothing
        /// changes, not even HeightDelta.
        /// </summary>
        public void CalculateHeight(DrawAreaControl drawArea, uint fromPtno, double distance, float heightDelta)
        {
            var mcPointFrom = drawArea.MCDMng.GetFilePoint(fromPtno);
            if (mcPointFrom != null)
            {
                CalculateHeight(drawArea, mcPointFrom, distance, heightDelta, true);
            }
        }

        public void CalculateHeight(DrawAreaControl drawArea, MCfilept mcPointFrom, double distance, float heightDelta)
        {
            CalculateHeight(drawArea, mcPointFrom, distance, heightDelta, false);
        }

        /// <summary>
        /// Stores heightDelta before anything else, so GetHeight adds it even when no branch below
        /// changes Height.
        /// </summary>
        public void CalculateHeight(DrawAreaControl drawArea, MCfilept mcPointFrom, double distance, float heightDelta, bool applyDelta)
        {
            if (ArcCentrePointOrSkipHeight)
            {
                return;
            }

            HeightDelta = heightDelta;

            var str = GetStringData("HeightRule");
            if (mcPointFrom != null)
            {
                // With no rule or rule "1", the from-point height becomes the typed "Height" text,
                // unless the toolbar supplies it, and the rule is set to "1" so GetHeight reads
                // that text back.
                if ((string.IsNullOrEmpty(str) || str == "1") && applyDelta)
                {
                    if (!UseToolBar)
                    {
                        Height = mcPointFrom.height;
                        Store("Height", Height.ToString());                        
                    }
                    Store("HeightRule", "1");
                    return;
                }

                // Rule "3" applies a percent grade from the from point: height 100, grade 2 and
                // distance 50 give 100 + 2/100 × 50 = 101.
                if (str == "3")
                {
                    // BY_PT
                    NullHeight = true;
                    // NullHeight stays true when the from point has no valid height or no grade
                    // text is stored; if reading the grade throws, the from-point height is used
                    // unchanged.
                    if (mcPointFrom.IsHeightValid(pgmset.NULLHeightWorld))
                    {
                        var grade = (double)0;
                        var str2 = GetStringData("Height");
                        if (!string.IsNullOrEmpty(str2))
                        {
                            NullHeight = false;
                            try
                            {
                                grade = pgmset.HeightValue(str2);
                                Height = mcPointFrom.height + (float)(grade / 100f * Math.Abs(distance));
                            }
                            catch
                            {
                                Height = mcPointFrom.height;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The two-point overloads pass zero for any arc length or height delta they do not take.
        /// </summary>
        public void CalculateHeight(DrawAreaControl drawArea, MCfilept mcptFrom, MCfilept mcptTo, double distance)
        {
            CalculateHeight(drawArea, mcptFrom, mcptTo, distance, 0, 0);
        }

        public void CalculateHeight(DrawAreaControl drawArea, MCfilept mcptFrom, MCfilept mcptTo, double distance, double arclength)
        {
            CalculateHeight(drawArea, mcptFrom, mcptTo, distance, arclength, 0);
        }

        public void CalculateHeight(DrawAreaControl drawArea, MCfilept mcptFrom, MCfilept mcptTo, double distance, double arclength, float heightDelta)
        {
            if (ArcCentrePointOrSkipHeight)
            {
                return;
            }

            HeightDelta = heightDelta;

            var str = GetStringData("HeightRule");
            // Rule "3" hands over to the single-point grade calculation, which resets HeightDelta
            // to zero and ignores mcptTo.
            if (str == "3")
            {
                CalculateHeight(drawArea, mcptFrom, distance);
                return;
            }

            if (str == "2" && (mcptFrom != null) && (mcptTo != null))
            {
                // A Height still equal to DefaultHeight counts as not yet set; the interpolation
                // below clears this again when both end heights are valid.
                if (SurveyMaths.issamepoint(Height, DefaultHeight))
                {
                    NullHeight = true;
                }

                if (mcptFrom.IsHeightValid(pgmset.NULLHeightWorld) && mcptTo.IsHeightValid(pgmset.NULLHeightWorld))
                {
                    double pbear = 0, pslen = 0;
                    // A zero arc length means a straight segment, so the segment length is the
                    // plan distance between the two points; otherwise the arc length is used.
                    if (SurveyMaths.iszero(arclength))
                    {
                        SurveyMaths.polar(mcptTo.east - mcptFrom.east, mcptTo.north - mcptFrom.north, ref pbear, ref pslen);
                    }
                    else
                    {
                        pslen = arclength;
                    }
                    CalculateHeightAtGrade(mcptFrom.height, mcptTo.height, distance, pslen, heightDelta);
                }
            }
        }

        /// <summary>
        /// Interpolates along the segment: heights 100 and 104 over a 40-unit segment at distance
        /// 10 give a grade of 0.1 and a height of 101.
        /// </summary>
        public void CalculateHeightAtGrade(float heightFrom, float heightTo, double distance, double segmentDistance, float heightDelta)
        {
            HeightDelta = heightDelta;

            // At a distance of zero, Height and NullHeight keep their previous values.
            if (!SurveyMaths.iszero(distance))
            {
                double grade = 0;
                NullHeight = false;

                grade = (heightTo - heightFrom) / segmentDistance;
                Height = heightFrom + (float)(grade * Math.Abs(distance));
            }
        }

        /// <summary>
        /// Uses the resolved code, so arc centre points and entities without a stored code register
        /// the default code's symbol.
        /// </summary>
        public int AddUpdateSymbol(DrawAreaControl drawArea, SymbolType type)
        {
            return AddUpdateSymbol(drawArea, type, GetCode());
        }

        /// <summary>
        /// The result adds up what the job symbol registration calls return, and ReloadJobSymbols
        /// is set whenever that sum is positive.
        /// </summary>
        public int AddUpdateSymbol(DrawAreaControl drawArea, SymbolType type, string code)
        {
            int ret = 0;
            SymbolIndex = 0;
            ListEntityBase symbol = null;
            ReloadJobSymbols = false;

            // get field symbol if not FieldToolbar or FieldSymbolToolbar, and not field layer
            var isDGS = false;
            if (drawArea.GetApp().IsDGSValronia)
            {
                isDGS = true;
            }
            else
            {
                // The field symbol path runs only when the code comes neither from the toolbar nor
                // from a field code layer; otherwise it falls through to the local symbol path
                // below.
                if (!UseToolBar && !UseFieldCodeLayer)
                {
                    if (ud != null)
                    {
                        symbol = drawArea.SymMng.GetNewSymbol(type, ud.GetCodeFromInputString(code));
                        if (symbol != null)
                        {
                            // A matching CodeListEntity is replaced by the field symbol just
                            // registered, so the check below sees that symbol's InJob state.
                            ret += drawArea.MCDMng.AddUpdateJobSymbol(type, symbol);
                            // but when we have CodeListEntity with the same name that was overwritten by OptionToolbar (A/D)
                            // this is for ESTATION
                            if ((CodeListEntity != null) && (symbol.IsSameName(CodeListEntity.ShortName)))
                            {
                                CodeListEntity = symbol;
                            }
                        }
                    }

                    // only overwrite code that is not in job (lock refreshjob here)
                    if (CodeListEntity != null && !CodeListEntity.InJob)
                    {
                        ret += drawArea.MCDMng.AddUpdateJobSymbol(type, CodeListEntity);
                    }

                    if (ret > 0)
                    {
                        ReloadJobSymbols = true;
                    }
                }
                else
                {
                    isDGS = true;
                }
            }

            // create draw symbol (overwrite existing) and get index with shortname from code
            if (isDGS)
            {
                var symbolLocal = drawArea.SymMng.GetNewSymbol(type, CommonSettings.Utility_Data.GetCodeFromInputString(GetCode(), pgmset.GetFieldSettings.CommentDelimiter[0]));
                if (symbolLocal != null)
                {
                    if (drawArea.MCDMng.GetSymbolIndex(type, symbolLocal.ShortName) == -1)
                    {
                        ret += drawArea.MCDMng.AddUpdateJobSymbol(type, symbolLocal);
                    }
                    // Read after the possible insert so the index refers to the registered symbol;
                    // in the field symbol path SymbolIndex stays 0.
                    SymbolIndex = drawArea.MCDMng.GetSymbolIndex(type, symbolLocal.ShortName);
                    if (ret > 0)
                    {
                        ReloadJobSymbols = true;
                    }
                }
            }

            return ret;
        }
    }
}
