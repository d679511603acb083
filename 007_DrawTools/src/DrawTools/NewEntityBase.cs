/*
 * Holds the state a drawing tool uses while creating new entities: the tool's own strings, a fixed
 * array of point attributes stored as name/value pairs, and flags that decide how code, height,
 * contourability, overwrite and layer are resolved. Store writes attributes into PointData, and
 * the Get/Is/OverWrite methods read them back through GetStringData, falling back to DefaultCode,
 * DefaultHeight or DefaultContourable when an attribute is absent. The CalculateHeight overloads
 * set Height, HeightDelta and NullHeight from a DTM, from one point plus a grade, or by
 * interpolating between two points. GetHeight then turns those fields into the final height
 * according to the stored HeightRule. AddUpdateSymbol makes sure the symbol for the current code
 * is in the job and records its index.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;

using File_MCD;
using JaltaRa;
using CommonSettings;

using ControlBase;

namespace DrawTools
{
    /// <summary>
    /// Keeps this type out of COM type libraries generated for the assembly.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NewEntityBase : IDisposable
    {
        /// <summary>
        /// Guards Dispose so the cleanup runs at most once.
        /// </summary>
        protected bool disposed = false;

        /// <summary>
        /// Length of PointData, giving ten name/value pairs; Store also uses it as the upper bound
        /// for writes.
        /// </summary>
        protected const int pointsize = 20;
        /// <summary>
        /// Supplies NULLHeightWorld (the "no height" marker), HeightValue parsing and the field
        /// settings, so the settings-taking constructors need a non-null instance.
        /// </summary>
        protected CurrentSettings pgmset;
        /// <summary>
        /// Maps a code to a layer ID. It is created by SetFieldCodeLayer and read by
        /// GetFieldCodeLayer, and stays null until the first SetFieldCodeLayer call.
        /// </summary>
        protected Dictionary<string, long> CodeLayers;

        /// <summary>
        /// Built once by SetUtilityData from the DefaultCode current at that moment; Copy shares
        /// the same instance rather than building a new one.
        /// </summary>
        protected Utility_Data ud;

        #region Public properties

        /// <summary>
        /// The tool's own strings, copied from the constructor argument; SetEx may append "Ex" to
        /// the first one.
        /// </summary>
        public string[] ToolData;
        /// <summary>
        /// Name/value pairs of point attributes; see Store for the slot layout.
        /// </summary>
        public string[] PointData;
        public Object CurrentTool;

        /// <summary>
        /// Returned by GetCode when no Code attribute is stored, or when ArcCentrePointOrSkipHeight
        /// is set.
        /// </summary>
        public string DefaultCode = "POINT";
        /// <summary>
        /// Set only by Store("Point", ...), which parses the value as an unsigned number.
        /// </summary>
        public uint NextPointNo;

        public bool LineOrArc = true;

        public bool UseToolBar = false;
        public bool JumpToToolBar = false;
        /// <summary>
        /// When true, GetCode, GetHeight, IsContourable, the OverWrite checks and the
        /// CalculateHeight overloads ignore PointData and use the defaults or return early.
        /// CalculateHeightAtGrade does not check it.
        /// </summary>
        public bool ArcCentrePointOrSkipHeight = false;

        public bool UseFieldCodeLayer = false;

        public long LayerID = -1;

        /// <summary>
        /// Read by GetHeight, where rule "0" gives a null height only while this is true, and by
        /// IsContourable, which falls back to DefaultContourable when it is false.
        /// </summary>
        public bool UseContourable = true;

        public bool UnSelect = true;

        /// <summary>
        /// Plain coordinate pair written by SetPointData; no method shown reads it.
        /// </summary>
        public double XY01;
        public double XY02;
        public double Offset;
        public bool ArcReversed;

        public bool LayerUnSelectCurrent = false;
        public bool EntitySelect = false;

        /// <summary>
        /// GetHeight returns Height + HeightDelta for HeightRule values other than "0" and "1"; the
        /// CalculateHeight overloads overwrite both fields.
        /// </summary>
        public float Height;
        public float HeightDelta;

        /// <summary>
        /// Set to NULLHeightWorld by Initial; Reset copies it back into Height, and GetHeight falls
        /// back to it.
        /// </summary>
        public float DefaultHeight;

        /// <summary>
        /// Once true, GetHeight returns NULLHeightWorld whatever the rule. Only the grade paths in
        /// CalculateHeight and CalculateHeightAtGrade set it back to false; Initial(string) and
        /// Reset leave it as it is.
        /// </summary>
        public bool NullHeight;
        public bool DefaultContourable = false;

        public bool CreateDrawEntities = true;

        public bool PreviewMode = false;

        public bool ReloadJobSymbols = false;

        public bool IsDGS = false;

        /// <summary>
        /// The number of times that the same float point was hit
        /// when creating a draw area entity consecutively.
        /// default is 0, means the Store() function need to be called to increase it.
        /// 
        /// This is just a temperal thing, for the moment
        /// </summary>
        public int PointHits = 0;

        /// <summary>
        /// the symbol shall be used to match the new symbol added to the job data
        /// 
        /// 0 always means smb_default (the first on the list
        /// </summary>
        public int SymbolIndex = 0;

        public long LastLayer = 0;

        // maybe use the draw entity is the code is associated with a draw entity
        public ListEntityBase CodeListEntity = null;

        #endregion

        #region CONSTRUCT AND DESTRUCT

        /// <summary>
        /// Starts with empty tool data: PointData is allocated and DefaultHeight is taken from the
        /// settings.
        /// </summary>
        public NewEntityBase(CurrentSettings set)
        {
            pgmset = set;

            Initial();
        }

        /// <summary>
        /// Builds the instance from another one through Copy; Initial is not called, so PointData
        /// stays null if the source has none.
        /// </summary>
        public NewEntityBase(NewEntityBase data)
        {
            Copy(data);
        }

        /// <summary>
        /// Copies the caller's strings into a new array, so a later SetEx here leaves the caller's
        /// array unchanged. A null data argument throws on data.Length.
        /// </summary>
        public NewEntityBase(CurrentSettings set, string[] data, string dftcode, object tool)
        {
            pgmset = set;

            ToolData = new string[data.Length];
            int ct = 0;
            foreach (string f in data)
            {
                ToolData[ct++] = f;
            }

            Initial();

            DefaultCode = dftcode;
            CurrentTool = tool;
        }

        /// <summary>
        /// Called by the constructors before any Store, because Store writes into PointData without
        /// checking it for null.
        /// </summary>
        private void Initial()
        {
            // create because I think this is needed.
            PointData = new string[pointsize];

            DefaultHeight = pgmset.NULLHeightWorld;
        }

        /// <summary>
        /// Arrays and CodeLayers are copied into new containers, so storing attributes on one
        /// instance does not change the other. pgmset, CurrentTool, CodeListEntity and ud are
        /// shared references. Fields it does not assign, such as LineOrArc, LayerID, LastLayer and
        /// ReloadJobSymbols, keep their current values.
        /// </summary>
        public void Copy(NewEntityBase data)
        {
            pgmset = data.pgmset;

            // If the source has no map, the target keeps whatever CodeLayers it already had.
            if (data.CodeLayers != null)
            {
                CodeLayers = new Dictionary<string, long>(16);
                foreach (string ss in data.CodeLayers.Keys)
                {
                    CodeLayers.Add(ss, data.CodeLayers[ss]);
                }
            }

            if (data.ToolData != null)
            {
                ToolData = new string[data.ToolData.Length];
                int ct = 0;
                foreach (string ss in data.ToolData)
                {
                    ToolData[ct] = ss;
                    ct++;
                }
            }

            // Same rule for PointData: a null source array leaves the target's array in place.
            if (data.PointData != null)
            {
                PointData = new string[data.PointData.Length];
                int ct = 0;
                foreach (string ss in data.PointData)
                {
                    PointData[ct] = ss;
                    ct++;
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
        #endregion

        #region Dispose
        /// <summary>
        /// Standard dispose pattern: clean up once, then stop any finalization.
        /// </summary>
        public void Dispose()
        {
            // Dispose of the managed and unmanaged
            // resources used.
            Dispose(true);

            // Tell the garbage collector not to call the finalizer
            // because all necessary cleanup has been done.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The class is not partial and this overload is private, so the only caller is Dispose(),
        /// which passes true. The work consists of dropping the two arrays; after that, Store or
        /// SetEx would fail on the null arrays.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                //
                // First, do NOT let this method be called again.
                this.disposed = true;

                // if disposing equals true, dispose all managed 
                // and unmanaged resources
                if (disposing)
                {
                    try
                    {
                        ToolData = null;
                        PointData = null;
                    }
                    catch { }
                }
            }
        }
        #endregion

        /// <summary>
        /// Prepares the tool for a new code. Height is set to NULLHeightWorld rather than
        /// DefaultHeight, and PointData is not cleared, so attributes stored earlier remain in
        /// effect.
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
        /// Creates ud only once. A later change to DefaultCode does not rebuild it, and
        /// AddUpdateSymbol's ud branch does nothing while it is null.
        /// </summary>
        public void SetUtilityData()
        {
            if (pgmset != null && ud == null) ud = new Utility_Data(pgmset.GetFieldSettings, DefaultCode);
        }

        /// <summary>
        /// Returns the layer mapped to GetCode() only while UseFieldCodeLayer is set; otherwise the
        /// caller's layerid is returned. Example: with CodeLayers {"TREE": 5}, code "TREE" gives 5,
        /// while code "WALL" or a null map gives layerid.
        /// </summary>
        public long GetFieldCodeLayer(long layerid)
        {
            if (UseFieldCodeLayer)
            {
                if (CodeLayers != null && CodeLayers.ContainsKey(GetCode()))
                {
                    return CodeLayers[GetCode()];
                }
            }
            return layerid;
        }

        /// <summary>
        /// Turns on per-code layers. The symbols are loaded only when the map is first created, but
        /// the layer ID is fetched from the draw area and overwritten on every call.
        /// </summary>
        public void SetFieldCodeLayer(DrawAreaControl drawArea, string code)
        {
            UseFieldCodeLayer = true;
            DefaultCode = code;
            if (CodeLayers == null)
            {
                CodeLayers = new Dictionary<string, long>(16);

                // need to get the symbols to get the descriptions.
                drawArea.SymMng.Load(File_MCD.MC_Constants.SymbolType.Symbol);
            }          

            long ll = drawArea.CreateGetNewLayerFromCode(code);
            if (CodeLayers.ContainsKey(code))
                CodeLayers[code] = ll;
            else
                CodeLayers.Add(code, ll);

        }

        /// <summary>
        /// Done usually before new entity created
        /// </summary>
        public void Reset(bool unselect, bool resetHeight)
        {
            UnSelect = unselect;

            // Height is restored only on request, so a caller can keep the last height for
            // consecutive entities.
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
        /// Storing HeightRule "2" makes GetHeight use Height + HeightDelta and lets
        /// CalculateHeight(drawArea, east, north) refine the value from the DTM.
        /// </summary>
        public void SetPointData(double xy01, double xy02, float height)
        {
            SetPointData(xy01, xy02);
            Height = height;
            Store("HeightRule", "2");
        }

        /// <summary>
        /// A stored Code that is null or empty counts as absent, so DefaultCode is returned.
        /// </summary>
        public string GetCode()
        {
            if (ArcCentrePointOrSkipHeight)
                return DefaultCode;

            string ss = GetStringData("Code");
            if (!string.IsNullOrEmpty(ss))
                return ss;
            else
                return DefaultCode;
        }

        /// <summary>
        /// Unlike GetCode, this ignores ArcCentrePointOrSkipHeight and reports only whether a
        /// non-empty Code is stored.
        /// </summary>
        public bool IsCode()
        {
            if (!string.IsNullOrEmpty(GetStringData("Code")))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Case-insensitive match: "True" and "TRUE" enable it, and any other text disables it.
        /// </summary>
        public bool AllowDuplicatePoints()
        {
            // just for no press of DK is being used to switch off any auto height
            // and as a result AllowDuplicatePoints is being switched on.
            if (ArcCentrePointOrSkipHeight)
                return false;

            string strsav = GetStringData("AllowDuplicatePoints");

            if (!string.IsNullOrEmpty(strsav) && strsav.ToLower() == "true")
                return true;

            return false;
        }

        /// <summary>
        /// Goes through GetHeight, so it can set NullHeight as a side effect.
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
        /// With no HeightRule the result is DefaultHeight. Rule "0" gives a null height if
        /// UseContourable is set, otherwise DefaultHeight. Rule "1" parses the stored Height and
        /// adds HeightDelta; an empty value gives DefaultHeight and a parse failure gives a null
        /// height. Any other rule gives Height + HeightDelta. Example: rule "1", HeightValue
        /// returning 12.5, HeightDelta 0.5 gives 13.0.
        /// </summary>
        public float GetHeight()
        {
            float height = DefaultHeight;

            if (ArcCentrePointOrSkipHeight)
                return height;

            string strsav = GetStringData("HeightRule");
            if (!string.IsNullOrEmpty(strsav))
            {
                if (strsav == "0")
                {
                    if (UseContourable)
                    {
                        NullHeight = true;
                    }
                    else
                    {
                        height = DefaultHeight;
                    }
                }
                else if (strsav == "1")
                {
                    string hh_est = GetStringData("Height");
                    if (!string.IsNullOrEmpty(hh_est))
                        hh_est = hh_est.Trim();

                    try
                    {
                        if (string.IsNullOrEmpty(hh_est))
                        {
                            height = DefaultHeight;
                        }
                        else
                        {
                            height = (float)pgmset.HeightValue(hh_est.Trim());
                            height += HeightDelta;
                        }
                    }
                    catch
                    {
                        NullHeight = true;
                    }
                }
                else if (strsav == "2")
                {
                    height = Height + HeightDelta;
                }
                else if (strsav == "3")
                {
                    height = Height + HeightDelta;
                }
                else
                {
                    height = Height + HeightDelta;
                }
            }

            // NullHeight is a field, so a null result from an earlier call still applies here.
            if (NullHeight)
            {
                return pgmset.NULLHeightWorld;
            }
            else
            {
                return height;
            }
        }

        /// <summary>
        /// Contourable is "true" in any letter case, or else DefaultContourable.
        /// </summary>
        public bool IsContourable()
        {
            // if the tools is used for other than point creation it will have set use contourable false
            // as this is not a point, do not want it to be contourable
            if (ArcCentrePointOrSkipHeight || !UseContourable)
                return DefaultContourable;

            string cc = GetStringData("Contourable");
            if (!string.IsNullOrEmpty(cc) && cc.ToLower() == "true")
			{
                return true;
			}
            else
            {
                return DefaultContourable;
            }
        }

        /// <summary>
        /// True if any one of the three overwrite or duplicate attributes is enabled.
        /// </summary>
        public bool OverWrite()
        {
            if (ArcCentrePointOrSkipHeight)
                return false;

            return OverWritePoint() || OverWritePointAttributes() || AllowDuplicatePoints();
        }

        public bool OverWritePoint()
        {
            if (ArcCentrePointOrSkipHeight)
                return false;

            string ss = GetStringData("OverWritePoint");
            if (!string.IsNullOrEmpty(ss) && ss.ToLower() == "true")
                return true;

            return false;
        }

        public bool OverWritePointAttributes()
        {
            if (ArcCentrePointOrSkipHeight)
                return false;

            string ss = GetStringData("OverWritePointAttributes");
            if (!string.IsNullOrEmpty(ss) && ss.ToLower() == "true")
                return true;

            return false;
        }

        /// <summary>
        /// Point data is kept as name/value pairs in PointData: the name goes in an even slot and
        /// its value in the next one. Point, HeightRule, Height, Contourable and Code have fixed
        /// slots 0, 2, 4, 6 and 8. Any other name reuses its own slot, or else takes the first
        /// empty even slot from 10 up. With
        /// pointsize 20 that leaves five extra pairs, and once they are full the value is dropped
        /// without notice.
        /// </summary>
        public void Store(string func, string data)
        {
            int ii = 0;
            int nullindex = -1;
            try
            {
                switch (func)
                {
                    // A non-numeric value makes uint.Parse throw. The outer catch then skips the
                    // write, so both NextPointNo and the Point slot keep their old values.
                    case "Point":
                        nullindex = 0;
                        if (!string.IsNullOrEmpty(data))
                            NextPointNo = uint.Parse(data);
                        else
                            NextPointNo = 0;
                        break;
                    case "HeightRule":
                        nullindex = 2;
                        break;
                    case "Height":
                        nullindex = 4;
                        break;
                    case "Contourable":
                        nullindex = 6;
                        break;
                    case "Code":
                        nullindex = 8;
                        break;
                    // A name outside the fixed set that is already stored keeps its pair, and
                    // storing it again replaces the value.
                    default:
                        ii = 10;
                        while (ii < PointData.Length)
                        {
                            // Slots are filled from 10 upward, so the first empty slot or the
                            // first slot holding this name ends the search.
                            if (string.IsNullOrEmpty(PointData[ii]) || PointData[ii] == func)
                            {
                                nullindex = ii;
                                break;
                            }
                            ii += 2;

                        }
                        break;
                }

                // An index below pointsize - 1 keeps the value slot nullindex + 1 inside the
                // array; with 20 slots the highest name slot is 18.
                if (nullindex > -1 && nullindex < pointsize - 1)
                {
                    PointData[nullindex] = func;
                    PointData[nullindex + 1] = data;
                }
            }
            catch { }
        }

        /// <summary>
        /// Appends the suffix at most once, since a first string already ending in "Ex" is left as
        /// it is.
        /// </summary>
        public void SetEx()
        {
            if (ToolData != null && ToolData.Length > 0 && !ToolData[0].EndsWith("Ex"))
                ToolData[0] += "Ex";
        }

        /// <summary>
        /// Returns the slot after the first slot equal to func, or null if the name is absent or
        /// PointData is missing.
        /// </summary>
        private string GetStringData(string func)
        {
            if (PointData != null && PointData.Length > 0)
            {
                for (int ii = 0; ii < PointData.Length; ii++)
                {
                    if (PointData[ii] == func)
                        return PointData[ii + 1];
                }
            }

            return null;
        }

        /// <summary>
        /// Only rule "2" takes its height from the DTM. If the DTM gives the null height, the
        /// previous Height is kept.
        /// </summary>
        public void CalculateHeight(DrawAreaControl drawArea, double east, double north)
        {
            // not relevant:
            if (ArcCentrePointOrSkipHeight)
                return;

            if (GetStringData("HeightRule") == "2")
            {
                float h = (float)drawArea.GetPointHeightFromDTM(east, north);
                if (!SurveyMaths.isequal(h, pgmset.NULLHeightWorld))
                {
                    Height = h;
                }
            }
        }

        /// <summary>
        /// Uses delta 0 and no applyDelta, so only HeightRule "3" has an effect on this path.
        /// </summary>
        public void CalculateHeight(DrawAreaControl drawArea, MCfilept mcPointFrom, double distance)
        {
            CalculateHeight(drawArea, mcPointFrom, distance, 0);
        }

        /// <summary>
        /// Looks the point up by number and does nothing if it is not in the file; here applyDelta
        /// is true, so rules "1" and none copy the point's height.
        /// </summary>
        public void CalculateHeight(DrawAreaControl drawArea, uint fromPtno, double distance, float heightDelta)
        {
            MCfilept Pt = drawArea.MCDMng.GetFilePoint(fromPtno);

            if (Pt != null)
                CalculateHeight(drawArea, Pt, distance, heightDelta, true);
        }

        public void CalculateHeight(DrawAreaControl drawArea, MCfilept mcPointFrom, double distance, float heightDelta)
        {
            CalculateHeight(drawArea, mcPointFrom, distance, heightDelta, false);
        }

        /// <summary>
        /// With no rule or rule "1" and applyDelta set, the from-point's height becomes Height, and
        /// rule "1" is stored. With rule "3" the stored Height is read as a percentage grade.
        /// Example: from height 100, grade 2, distance -50 gives 100 + 2/100 * 50 = 101.
        /// HeightDelta is added later by GetHeight.
        /// </summary>
        public void CalculateHeight(DrawAreaControl drawArea, MCfilept mcPointFrom, double distance, float heightDelta, bool applyDelta)
        {
            if (ArcCentrePointOrSkipHeight)
                return;

            HeightDelta = heightDelta;

            string strHeightRule = GetStringData("HeightRule");

            if (mcPointFrom != null)
            {
                if ((string.IsNullOrEmpty(strHeightRule) || strHeightRule == "1") && applyDelta)
                {
                    // only set the height if not using toolbar. Because toolbar shows the actual height.
                    if (!UseToolBar)
                    {
                        Height = (float)mcPointFrom.height;
                        Store("Height", Height.ToString());
                    }

                    Store("HeightRule", "1");
                    return;
                }
                else if (strHeightRule == "3")
                {
                    // Stays true unless the from-point has a valid height and a grade value is
                    // stored.
                    NullHeight = true;
                    if (mcPointFrom.IsHeightValid(pgmset.NULLHeightWorld))
                    {
                        // is height
                        double Grade = 0;
                        string grd = GetStringData("Height");
                        if (!string.IsNullOrEmpty(grd))
                        {
                            NullHeight = false;
                            try
                            {
                                Grade = pgmset.HeightValue(grd);

                                Height = mcPointFrom.height + (float)(Grade / 100.0 * System.Math.Abs(distance));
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

        public void CalculateHeight(DrawAreaControl drawArea, MCfilept mcptFrom, MCfilept mcptTo, double distance)
        {
            CalculateHeight(drawArea, mcptFrom, mcptTo, distance, 0, 0);
        }

        public void CalculateHeight(DrawAreaControl drawArea, MCfilept mcptFrom, MCfilept mcptTo, double distance, double arclength)
        {
            CalculateHeight(drawArea, mcptFrom, mcptTo, distance, arclength, 0);
        }

        /// <summary>
        /// Rule "3" goes to the single-point overload, which passes a delta of 0, so HeightDelta
        /// ends up 0 on that path. Rule "2" interpolates between the two points when both have
        /// valid heights.
        /// </summary>
        public void CalculateHeight(DrawAreaControl drawArea, MCfilept mcptFrom, MCfilept mcptTo, double distance, double arclength, float heightDelta)
        {
            if (ArcCentrePointOrSkipHeight)
                return;

            HeightDelta = heightDelta;
            string strHeightRule = GetStringData("HeightRule");

            if (strHeightRule == "3")
            {
                CalculateHeight(drawArea, mcptFrom, distance);
            }
            else if (strHeightRule == "2")
            {
                if (mcptFrom != null && mcptTo != null)
                {
                    // A Height still equal to DefaultHeight is marked null before any
                    // interpolation; successful interpolation clears it again.
                    if (SurveyMaths.issamepoint(Height, DefaultHeight))
                    {
                        // this could be on the end point because it got the default point 
                        // from the last point entered - NullHeight = true
                        //  because there is no height_rule stored with the object.
                        // so I think maybe we should check if it is a start_point also to see if null height
                        NullHeight = true;
                    }

                    if (mcptFrom.IsHeightValid(pgmset.NULLHeightWorld) && mcptTo.IsHeightValid(pgmset.NULLHeightWorld))
                    {
                        // is height
                        double bearing = 0;
                        double dist = 0;

                        // With no arc length the segment length is the straight distance between
                        // the two points; otherwise the arc length is used.
                        if (SurveyMaths.iszero(arclength))
                        {
                            SurveyMaths.polar(mcptTo.east - mcptFrom.east, mcptTo.north - mcptFrom.north, ref bearing, ref dist);
                        }
                        else
                        {
                            dist = arclength;
                        }

                        CalculateHeightAtGrade(mcptFrom.height, mcptTo.height, distance, dist, heightDelta);
                    }
                }
            }
        }

        /// <summary>
        /// Linear interpolation along a segment. Example: from 10, to 20, segment 100 and distance
        /// 25 give a slope of 0.1 and Height 12.5. A zero distance changes only HeightDelta, and a
        /// negative distance counts by its size.
        /// </summary>
        public void CalculateHeightAtGrade(float heightFrom, float heightTo, double distance, double segmentDistance, float heightDelta)
        {
            HeightDelta = heightDelta;

            if (!SurveyMaths.iszero(distance))
            {
                double slope = 0;
                NullHeight = false;

                slope = (heightTo - heightFrom) / segmentDistance;
                
                Height = heightFrom + (float)(slope * System.Math.Abs(distance));
            }
        }


        /// <summary>
        /// Uses the resolved code, so DefaultCode applies when no Code is stored.
        /// </summary>
        public int AddUpdateSymbol(DrawAreaControl drawArea, File_MCD.MC_Constants.SymbolType type)
        {
            return AddUpdateSymbol(drawArea, type, GetCode());
        }

        /// <summary>
        /// Without bDGS, using neither the toolbar nor field-code layers, the code is taken through
        /// ud, the symbol is added or updated, and CodeListEntity is added if not yet in the job;
        /// SymbolIndex stays 0. Otherwise the code is cut at the first comment delimiter, the
        /// symbol is added only if the job lacks it, and its job index is stored. The result is the
        /// sum of AddUpdateJobSymbol's returns.
        /// </summary>
        public int AddUpdateSymbol(DrawAreaControl drawArea, File_MCD.MC_Constants.SymbolType type, string code)
        {
            int mnSymAdded = 0;
            SymbolIndex = 0;   // this is checked by FileMapANdSurvey point to ensure valid symbol added

            ListEntityBase CodeSymbol = null;

            ReloadJobSymbols = false;

            Boolean bDGS = false;
            if (drawArea.GetApp().IsDGSValronia)
            {
                bDGS = true;
            }
            else if (!UseToolBar && !UseFieldCodeLayer)
            {
                if (ud != null)
                {
                    CodeSymbol = drawArea.SymMng.GetNewSymbol(type, ud.GetCodeFromInputString(code));

                    if (CodeSymbol != null)
                    {
                        mnSymAdded = mnSymAdded + drawArea.MCDMng.AddUpdateJobSymbol(type, CodeSymbol);
                        // Replaces CodeListEntity with the freshly added symbol when both have the
                        // same name, so it refers to the job copy.
                        if (CodeListEntity != null && CodeSymbol.IsSameName(CodeListEntity.ShortName))
                        {
                            CodeListEntity = CodeSymbol;
                        }
                    }
                }
                if (CodeListEntity != null && !CodeListEntity.InJob)
                {
                    mnSymAdded = mnSymAdded + drawArea.MCDMng.AddUpdateJobSymbol(type, CodeListEntity);
                }

                if (mnSymAdded > 0)
                {
                    ReloadJobSymbols = true;
                }
            }
            else
            {
                bDGS = true;
            }

            if (bDGS)
            {
                ListEntityBase symbol = drawArea.SymMng.GetNewSymbol(type, Utility_Data.GetCodeFromInputString(code, pgmset.GetFieldSettings.CommentDelimiter[0]));
                if (symbol != null)
                {
                    // Adds the symbol only when the job does not already list it; its index is
                    // then read whether it was added or already present.
                    if (drawArea.MCDMng.GetSymbolIndex(type, symbol.ShortName) == -1)
                        mnSymAdded = mnSymAdded + drawArea.MCDMng.AddUpdateJobSymbol(type, symbol);

                    SymbolIndex = drawArea.MCDMng.GetSymbolIndex(type, symbol.ShortName);

                    if (mnSymAdded > 0)
                    {
                        ReloadJobSymbols = true;
                    }
                }
            }

            return mnSymAdded;
        }
    }
}
