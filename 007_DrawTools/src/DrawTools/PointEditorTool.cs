/*
 * Turns one raw survey observation at a time into a stored world point in the drawing, and links
 * points that share a code and string number into lines, rectangles, arcs and path data.
 * CreateNewPoint works out the position from a distance or coordinate observation, parses the
 * point code, then settles the point number and any duplicate coordinates. A PointDuplicates
 * object carries state between calls: when a question must be asked, CreateNewPoint sets Nextstep
 * and returns false, DuplicatePointProcess runs the prompt tool and loads the answers, and the
 * observation can then be offered again. codeSplit, codeparse and controldesc split the code text;
 * GetCodeCommandPoints and SetLastCodeCommandPoints keep codestringList, which CreateStrings later
 * turns into polylines. StorePointDetail collects point and layer ids for CreatePointSelection.
 */
using System;
using JaltaRa;
using JaltaRa.DataRecorder;
using File_MCD;
using ControlBase.CaldeLin;
using Base;
using CommonSettings;

namespace DrawTools
{
    /// <summary>
    /// One instance keeps state across successive CreateNewPoint calls: the per-code string list,
    /// the symbol and linestyle names already added, and the gob and obs_code scratch objects that
    /// each call overwrites.
    /// </summary>
    internal class PointEditorTool : ToolObject
	{
        /// <summary>
        /// Holds one PointCode per code text (cd), each with one PointCodeString per string number.
        /// It stays null until GetCodeCommandPoints first needs it, and CreateStrings and
        /// SetLastCodeCommandPoints do nothing while it is null.
        /// </summary>
        private ControlBase.CaldeLin.UndoRedoList<PointCode> codestringList;
        /// <summary>
        /// Code names already passed to Add_Symbol_To_Drawing by this instance, so each symbol is
        /// attempted once. The dictionary is created on first use.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, bool> codesUsed;
        /// <summary>
        /// Linestyle names already passed to Add_Symbol_To_Drawing, checked by AddSymbolLinestyle
        /// in the same way as codesUsed.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, bool> linestylesUsed;
		/// <summary>
		/// Scratch record for the point being built: east, north, height, contour flag and string
		/// number. The R and A string cases overwrite it again to store derived points.
		/// </summary>
		private PointEditorObject gob = new PointEditorObject();
        /// <summary>
        /// Keeps the upper-cased code of the current observation and, after storing, the last code
        /// and string number.
        /// </summary>
        private JaltaRa.DataRecorder.ObservationCode obs_code = new JaltaRa.DataRecorder.ObservationCode();
        private int codelength = MC_Constants.PointCodeLength;
        /// <summary>
        /// Set to 0 at the start of each CreateNewPoint and raised by AddSymbolLinestyle and
        /// CreateLayer when a symbol or linestyle is added; a positive count triggers
        /// PostCommandRebuild for points that do not come from a file.
        /// </summary>
        private int MajorRedrawRequired = 0;

        /// <summary>
        /// Point numbers (uint keys) recorded by StorePointDetail. Entries are added only while
        /// StorePointDetails is true.
        /// </summary>
        public System.Collections.Hashtable PointsUsed = new System.Collections.Hashtable();
        /// <summary>
        /// Layer ids (long keys) recorded by StorePointDetail. Being a SortedList, the keys come
        /// back in order for the point selection layer.
        /// </summary>
        public System.Collections.SortedList LayersUsed = new System.Collections.SortedList();
        /// <summary>
        /// Supplies layer, linetype, break and colour attributes for a code. CreateNewPoint clears
        /// it when codes are to be reloaded and creates a new one when it is null.
        /// </summary>
        public ListCodeSelectionManager listCodesManager;
        public string DefaultPointCode = "";
        public bool StorePointDetails = false;

        public PointEditorTool(DrawTools.App.AppManager appIn) : base(appIn)
        {
            base.ToolStart(appIn);
        }
        public PointEditorTool(DrawAreaControl drawArea) : base(drawArea.GetApp()) { base.ToolStart(null, drawArea); }
        /// <summary>
        /// An empty or null code falls back to the program's default string point code.
        /// </summary>
        public PointEditorTool(DrawAreaControl drawArea, string code) : base(drawArea.GetApp())
        {
            base.ToolStart(null, drawArea);
            if (!string.IsNullOrEmpty(code))
            {
                this.DefaultPointCode = code;
            }
            else
            {
                this.DefaultPointCode = this.App.PgmSet.DefaultStringPointCode;
            }
        }
        /// <summary>
        /// ToolType is set before ToolStart, so the start-up already sees the point tool type.
        /// </summary>
        public PointEditorTool(DrawAreaControl drawArea, ListCodeSelectionManager codemng) : base(drawArea.GetApp())
        {
            base.ToolType = (int)DrawToolType.Point;
            base.ToolStart(null, drawArea);
            this.listCodesManager = codemng;
        }
        /// <summary>
        /// Returns false only from early exits that the caller must act on: a point-number or
        /// coordinate prompt is pending (Nextstep set), or a sideshot became a coordinate check.
        /// Otherwise it returns true, including when the duplicate rules chose not to store the
        /// point. The duplicates argument must not be null, and its Nextstep value decides whether
        /// this call is a first pass or a retry after a prompt.
        /// </summary>
        public bool CreateNewPoint(DrawAreaControl drawArea, InstrumentSetup instrumentSetup, Observation rawObservation, PointDuplicates duplicates)
        {
            bool ret = true;

            bool allowDuplicates = duplicates.AllowDuplicates;
            bool useDefaultcode = duplicates.LoadCodes;
            long layerId = duplicates.CurrentLayerid;


            this.MajorRedrawRequired = 0;
            long lastlayerid = 0;
            uint armcNo = 0;
            double offsetRightLeft = 0.0;
            double offsetInOut = 0.0;
            double offsetUpDown = 0.0;
            double offsetInOutOrig = 0.0;
            double offsetUpDownOrig = 0.0;
            double east = 0.0;
            double north = 0.0;

            string descip = "";
            string pointCoverage = "";
            // Dataud supplies the code rules used below: the string-number length, the prefix or
            // suffix mode and the comment, command and diff-point separator characters.
            Utility_Data Dataud = new Utility_Data(this.App.PgmSet.GetFieldSettings, ""); ;
            string ptlayer = "";
            string pointComment = "";
            string diffcode = "";


            // LandXML data always uses the suffix form, so controldesc takes its 'S' branch for
            // these codes.
            if (duplicates.SourceOfData == NewPointDataSource.LandXML)
            {
                Dataud.prefix = 'S';
            }

            // With LoadCodes set, the manager is dropped here and rebuilt at the listCodesManager
            // null check before storing, so the code attributes are read afresh.
            if (useDefaultcode)
            {
                this.listCodesManager = null;
            }

            if (string.IsNullOrEmpty(this.DefaultPointCode))
            {
                this.DefaultPointCode = this.App.PgmSet.DefaultStringPointCode;
            }

            // A named target with no point number takes its number from the name. If that
            // conversion gives 0, the point number check further down still treats the point as
            // unnumbered.
            if (!string.IsNullOrEmpty(rawObservation.targetPointName) && rawObservation.ptno == 0)
            {
                duplicates.CurrentPointTargetName = rawObservation.targetPointName;
                rawObservation.ptno = Utility.ToUInt32(rawObservation.targetPointName);
            }

            // Decides whether the description joins the code with a space or without one. With
            // Dataud.length 3 and code "CL": "123" is exactly a number of that length and gives
            // "CL123"; "12345" parses fully and gives "CL 12345"; "123AB" fails the full parse and
            // gives "CL123AB"; "AB" is too short and gives "CL AB".
            if (!string.IsNullOrEmpty(rawObservation.targetPointDesc))
            {
                bool isdesc = true;

                uint no = 0;
                string code = rawObservation.targetPointDesc.Trim();

                // When Dataud.length is 0, Substring(0, 0) is empty and never parses, so every
                // description is joined with a space.
                if (code.Length >= Dataud.length)
                {
                    if (uint.TryParse(code.Substring(0, Dataud.length), out no) == true)
                    {
                        if (code.Length == Dataud.length)
                        {
                            isdesc = false;
                        }
                        else
                        {
                            if (uint.TryParse(code, out no) == true)
                            {
                                isdesc = true;
                            }
                            else
                            {
                                isdesc = false;
                            }
                        }
                    }
                }

                if (isdesc == true)
                {
                    if (!string.IsNullOrEmpty(rawObservation.targetPointCode))
                    {
                        pointComment = rawObservation.targetPointCode + " " + code;
                    }
                    else
                    {
                        pointComment = code;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(rawObservation.targetPointCode))
                    {
                        pointComment = rawObservation.targetPointCode + code;
                    }
                    else
                    {
                        pointComment = code;
                    }
                }
            }
            else
            {
                pointComment = rawObservation.targetPointCode;
            }

            // An empty result falls back to a name from NameMng: the station name for a coordinate
            // observation, otherwise the default point name.
            if (!string.IsNullOrEmpty(pointComment))
            {
                pointComment = pointComment.Trim();
            }
            else if (rawObservation.ObservationType == ObservationType.Coordinate)
            {
                pointComment = drawArea.NameMng.GetNameString("Code.STN", "STN");
            }
            else
            {
                pointComment = drawArea.NameMng.GetNameString("Code.POINT", this.App.PgmSet.DefaultStringPointCode);
            }

            // The string number and contour flag are reset before parsing. With no code text, the
            // point keeps contour 'Y' and string number 0.
            this.gob.stringnum = 0;
            this.gob.contour = 'Y';
            if (Tools.StrLen(pointComment) == 0)
            {
                lastlayerid = 0;
                this.obs_code.strcode = ""; // no code
            }
            else
            {
                descip = this.obs_code.strcode = pointComment.ToUpper();
                // codeSplit returns 'Y' for contour value 1 and 'N' for 0. Any other value gives
                // the default char, which later compares unequal to 'Y'. descip gets the bare
                // code, pointCoverage the command part, ptlayer the comment part and diffcode the
                // diff-point part.
                this.gob.contour = codeSplit(Dataud, 'D', this.obs_code.strcode, ref descip, ref pointCoverage, ref ptlayer, ref diffcode, ref this.gob.stringnum);
            }

            // A retry after a duplicate prompt finds the diff-point offsets stored already.
            if (!string.IsNullOrEmpty(diffcode) && duplicates.Nextstep == NewPointDuplicateOption.None)
            {
                // Fills the H value into offsetUpDownOrig, T into offsetInOutOrig and R into
                // offsetRightLeft. These are added into the observation's own offset fields
                // further down, so parsing again on a retry would add them twice.
                diffptparse(drawArea, diffcode, ref offsetUpDownOrig, ref offsetInOutOrig, ref offsetRightLeft);
            }


            // hd and vd are read just below, so a slope observation has them set from the field
            // k-factors first.
            if (rawObservation.ObservationType == ObservationType.SlopeDistance)
            {
                rawObservation.SetHDVD(this.App.PgmSet.GetFieldSettings.Getkfactors());
            }

            if (rawObservation.ObservationType == ObservationType.SlopeDistance || rawObservation.ObservationType == ObservationType.HorizontalDistance)
            {
                double targethorizontalangle = rawObservation.ha;
                double targetvertangle = rawObservation.va;
                offsetInOut = rawObservation.hd;
                offsetUpDown = rawObservation.vd;

                // Each offset is applied only when either the parsed diff-point value or the
                // observation's own offset is non-zero. The observation field keeps the sum, and
                // the sum is added to hd or vd.
                if (!(SurveyMaths.iszero(offsetUpDownOrig) && SurveyMaths.iszero(rawObservation.offsetUpDown)))
                { // adjust target up/down
                    rawObservation.offsetUpDown += offsetUpDownOrig;
                    offsetUpDown += rawObservation.offsetUpDown;
                }
                if (!(SurveyMaths.iszero(offsetInOutOrig) && SurveyMaths.iszero(rawObservation.offsetInOut)))
                { // adjust target in/out
                    rawObservation.offsetInOut += offsetInOutOrig;
                    offsetInOut += rawObservation.offsetInOut;
                }
                // The horizontal angle is swung by the setup, and coord turns that bearing and the
                // adjusted horizontal distance into east and north deltas from the instrument.
                double swungAngle = instrumentSetup.SwingHA(targethorizontalangle);
                SurveyMaths.coord(swungAngle, offsetInOut, ref east, ref north);

                // The right/left offset is applied along the swung angle plus 90. For example, a
                // swung angle of 30 and an offset of 1.5 adds the deltas for bearing 120 at
                // distance 1.5.
                if (!(SurveyMaths.iszero(offsetRightLeft) && SurveyMaths.iszero(rawObservation.offsetLeftRight)))
                { // adjust target right/left
                    double eOffset = 0.0;
                    double nOffset = 0.0;
                    rawObservation.offsetLeftRight += offsetRightLeft;
                    SurveyMaths.coord(swungAngle + 90.0, rawObservation.offsetLeftRight, ref eOffset, ref nOffset);
                    east += eOffset;
                    north += nOffset;
                }

                this.gob.ef = instrumentSetup.e + east;
                this.gob.nf = instrumentSetup.n + north;

                // A prism height equal to -9.0, or a setup marked 2D, stores the null world height
                // and makes the point non-contoured.
                if (SurveyMaths.isequal(rawObservation.prismht, -9.0) || instrumentSetup.observation2d == 1)
                {
                    this.gob.hf = (float)this.App.PgmSet.NULLHeightWorld;
                    this.gob.contour = 'N';
                }
                else
                {
                    // Height is station height plus instrument height plus vertical offset minus
                    // prism height. For example, 100.0 + 1.5 + (-2.3) - 1.8 = 97.4, which
                    // GetObservationPointHeight may adjust, and which may set contour through the
                    // ref argument.
                    float heightcheck = (float)(instrumentSetup.h + instrumentSetup.instrumentHeight + (float)offsetUpDown - rawObservation.prismht);
                    this.gob.hf = duplicates.GetObservationPointHeight(heightcheck, ref this.gob.contour);
                }
            }
            else if (rawObservation.ObservationType == ObservationType.Coordinate)
            {
                // A coordinate observation uses its GPS east, north and height directly, and the
                // height passes through the same duplicates height rule.
                this.gob.ef = rawObservation.eastGPS;
                this.gob.nf = rawObservation.northGPS;

                this.gob.hf = rawObservation.heightGPS;
                this.gob.hf = duplicates.GetObservationPointHeight(this.gob.hf, ref this.gob.contour);
            }

            // lastpt keeps the number from before any renumbering. It is replaced by the stored
            // number only if it is 0.
            rawObservation.lastpt = rawObservation.ptno;

            if(duplicates.RenumberNow())
            {
				rawObservation.ptno = duplicates.GetNextPointNo(rawObservation.ptno, drawArea.mcd.GetNextAvailablePointNo());
			}

            duplicates.StepForward();

            bool notCreateSideshotPoint = false;
            // For a sideshot whose code counts as a station code, no new point is made when the
            // number already exists; the loop below turns it into a coordinate check instead.
            if (rawObservation.purpose == "sideshot")
            {
                notCreateSideshotPoint = MC_Constants.IsCodeFromStation(pointComment);
            }

            MCfilept fpt = null;
            // An unnumbered point takes the next free number, unless point-number prompting is on
            // and not set to apply to all. In that case Nextstep asks the caller to prompt, and
            // the call returns false.
            if (rawObservation.ptno == 0)
            {
                uint newPtNo = duplicates.GetNextPointNo(rawObservation.ptno, drawArea.mcd.GetNextAvailablePointNo(), true);
                if (duplicates.PromptPointNo == false || duplicates.DuplicateApplyToAllPointNo == true)
                {
                    duplicates.Nextstep = NewPointDuplicateOption.None;
                    rawObservation.ptno = newPtNo;
                }
                else
                {
                    duplicates.Nextstep = NewPointDuplicateOption.PromptOrProcessPointNo;
                    return false;
                }
            }

            // The loop keeps advancing the point number while it is taken, unless a merge or
            // overwrite is already chosen or a prompt is wanted. Leaving with fpt still set and no
            // merge or overwrite chosen returns false, so the pending prompt is handled by the
            // caller.
            if (rawObservation.ptno != 0)
            {
                // Check that this point doesn't already exist
                while (true)
                {
                    // Look for existing point
                    fpt = drawArea.mcd.GetFilePoint(rawObservation.ptno);
                    if (fpt == null)
                    {
                        break;
                    }
                    // point selected
                    if (notCreateSideshotPoint)
                    {
                        // The observation becomes a coordinate check: the existing point's
                        // coordinates go into the Chk fields, the newly computed ones into the GPS
                        // fields, and purpose changes so that the caller can treat it differently.
                        rawObservation.eChk = fpt.east;
                        rawObservation.nChk = fpt.north;
                        rawObservation.hChk = fpt.height;
                        rawObservation.eastGPS = this.gob.ef;
                        rawObservation.northGPS = this.gob.nf;
                        rawObservation.heightGPS = this.gob.hf;
                        rawObservation.purpose = "coord check";
                        duplicates.Nextstep = NewPointDuplicateOption.None;
                        return false;
                    }

                    // already been through this process
                    if ((duplicates.Nextstep == NewPointDuplicateOption.PointDetailMerge) || (duplicates.Nextstep == NewPointDuplicateOption.PointDetailOverwrite))
                    {
                        break;
                    }
                    uint newPtNo = duplicates.GetNextPointNo(rawObservation.ptno, drawArea.mcd.GetNextAvailablePointNo(), true);
                    // Renumbering applies on a first pass (None), when prompting is off, or after
                    // the FindPointInJob answer. Any other pending step breaks out with fpt set.
                    if (duplicates.Nextstep == NewPointDuplicateOption.None
                        || duplicates.PromptPointNo == false || duplicates.Nextstep == NewPointDuplicateOption.FindPointInJob)
                    {
                        // Increment point number and try again
                        duplicates.Nextstep = NewPointDuplicateOption.None;
                        rawObservation.ptno = newPtNo;
                    }
                    else
                    {
                        break;
                    }
                }

                if (fpt != null && (duplicates.Nextstep != NewPointDuplicateOption.PointDetailMerge) && (duplicates.Nextstep != NewPointDuplicateOption.PointDetailOverwrite))
                {
                    return false;
                }
            }

            // For merge, the new point takes the existing point's layer and, unless the target set
            // them, its height, contour and code. Both merge and overwrite then delete the
            // existing entity so that the new point replaces it under the same number.
            if ((duplicates.Nextstep == NewPointDuplicateOption.PointDetailMerge) || (duplicates.Nextstep == NewPointDuplicateOption.PointDetailOverwrite))
            {
                if (fpt != null)
                {
                    Entity tmpEnt = drawArea.LayerMng.FindEntity(rawObservation.ptno);
                    if (tmpEnt != null)
                    {
                        if (duplicates.Nextstep == NewPointDuplicateOption.PointDetailMerge)
                        {
                            lastlayerid = tmpEnt.LayerID;
                            drawArea.LayerMng.SetCurrentLayer(lastlayerid, false);
                            if (!rawObservation.targetHeightSet)
                            {
                                this.gob.hf = (float)fpt.height;
                                this.gob.contour = fpt.cont;
                            }
                            if (!rawObservation.targetPointCodeSet)
                            {
                                descip = fpt.code;
                            }
                        }
                        drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, tmpEnt, true);
                    }
                }
            }

            {
                // check for dup coordinates
                uint prevPt = 0;
                // The coordinate duplicate search runs only for prompted file imports or when
                // duplicates are not allowed. A prevPt of 0 means no match, and a valid height is
                // included in the match only when UseCoordHeight is set.
                if ((duplicates.PromptCoord && duplicates.SourceIsFile) || allowDuplicates == false)
                {
                    bool userHeight = drawArea.mcd.HeightValid(this.gob.hf);
                    duplicates.SetNewCoordinateType(userHeight);
                    if (duplicates.UseCoordHeight & userHeight)
                    {
                        prevPt = drawArea.MCDMng.FindMCPoint(duplicates, this.gob.ef, this.gob.nf, this.gob.hf);
                    }
                    else
                    {
                        prevPt = drawArea.MCDMng.FindMCPoint(duplicates, this.gob.ef, this.gob.nf);
                    }
                }

                if (prevPt != 0)
                {
                    // Duplicate coordinates are handled by the chosen option only for coordinate
                    // observations. Distance observations are either stored with a log note (Shift
                    // held or duplicates allowed) or rejected with an error sound, so ret becomes
                    // false but the call still returns true.
                    if (rawObservation.ObservationType == ObservationType.Coordinate)
                    {
                        if (duplicates.Nextstep != NewPointDuplicateOption.None || duplicates.PromptCoord)
                        {
                            // On the first pass with prompting on and not applied to all, the
                            // point number is recorded and Nextstep asks for the coordinate
                            // prompt.
                            if (duplicates.Nextstep == NewPointDuplicateOption.None
                                && duplicates.PromptCoord == true && duplicates.DuplicateApplyToAllCoordinates == false)
                            {
                                duplicates.CurrentPointNo = rawObservation.ptno;
                                duplicates.Nextstep = NewPointDuplicateOption.PromptOrProcessPointCoordinates;
                                return false;
                            }
                            else if (duplicates.Nextstep != NewPointDuplicateOption.None || duplicates.DuplicateApplyToAllCoordinates)
                            {
                                bool mergeExisting = false;
                                duplicates.Nextstep = NewPointDuplicateOption.None;

                                if (duplicates.DuplicateCoordIgnore)
                                {
                                    ret = false;
                                }
                                else if (duplicates.DuplicateCoordCreate)
                                {
                                }
                                else if (duplicates.DuplicateCoordAverage)
                                {
                                    mergeExisting = true;
                                }
                                else if (duplicates.DuplicateCoordMerge)
                                {
                                    mergeExisting = true;
                                }
                                else if (duplicates.DuplicateCoordOverwrite)
                                {
                                    mergeExisting = true;
                                }

                                if (mergeExisting)
                                {
                                    Entity tmpEnt = drawArea.LayerMng.FindEntity(prevPt);
                                    if (tmpEnt != null)
                                    {
                                        if (duplicates.DuplicateCoordMerge || duplicates.DuplicateCoordAverage)
                                        {
                                            lastlayerid = tmpEnt.LayerID; // update to this layer too
                                            drawArea.LayerMng.SetCurrentLayer(lastlayerid, false);
                                        }
                                    }
                                    fpt = drawArea.mcd.GetFilePoint(prevPt);
                                    if (fpt != null)
                                    {
                                        if (duplicates.DuplicateCoordMerge)
                                        {
                                            // Merge takes over the matched point's number and,
                                            // unless the target set them, its height, contour and
                                            // code.
                                            rawObservation.ptno = prevPt; // update to this point
                                            if (!rawObservation.targetHeightSet)
                                            {
                                                this.gob.hf = (float)fpt.height;
                                                this.gob.contour = fpt.cont;
                                            }
                                            if (!rawObservation.targetPointCodeSet)
                                            {
                                                descip = fpt.code;
                                            }
                                        }

                                        // Average stores the midpoint: for example, east 100.0 and
                                        // 102.0 give 101.0. Heights are averaged only when neither
                                        // of them is the null world height; otherwise the new
                                        // height is kept.
                                        if (duplicates.DuplicateCoordAverage)
                                        {
                                            this.gob.ef = (this.gob.ef + fpt.east) / 2;
                                            this.gob.nf = (this.gob.nf + fpt.north) / 2;
                                            if (!(SurveyMaths.issamepoint(this.gob.hf, this.App.PgmSet.NULLHeightWorld) || SurveyMaths.issamepoint(fpt.height, this.App.PgmSet.NULLHeightWorld)))
                                            {
                                                this.gob.hf = (float)((this.gob.hf + fpt.height) / 2);
                                            }
                                        }
                                    }
                                    drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, tmpEnt, true);
                                }
                            }
                        }
                    }
                    else if ((drawArea.GetModifierKeys() == Keys.Shift) || allowDuplicates)
                    {
                        drawArea.JobLogMng.WriteLine(ResourcesBase.PDN_Resources.GetString("mc.Error.PointExistsAlready.Stored") + prevPt.ToString());
                        Tool.DisplayStatusMessage(drawArea, "mc.Error.PointExistsAlready.Stored", prevPt.ToString());
                    }
                    else if ((rawObservation.ObservationType == ObservationType.HorizontalDistance) || (rawObservation.ObservationType == ObservationType.SlopeDistance))
                    {
                        Platform.PlaySystemSound("sndError");
                        drawArea.JobLogMng.WriteLine(ResourcesBase.PDN_Resources.GetString("mc.Error.PointExistsAlready") + prevPt.ToString());
                        Tool.DisplayStatusMessage(drawArea, "mc.Error.PointExistsAlready", prevPt.ToString());
                        ret = false;
                    }
                }
            }

            // The point is stored only if no duplicate rule rejected it. Points that do not come
            // from a file are wrapped in one undo step under the drawing lock, which is committed
            // before the method ends.
            if (ret)
            {
                if (!duplicates.SourceIsFile)
                {
                    UndoRedoManager.StartAndLock(drawArea.DrawingLock(), drawArea.NameMng.GetNameString("Store.DR.Point"));
                }

                string layername = "";
                string layertype = "";
                bool brkLayer = false;
                bool brk = false;
                // The defaults are colour 15 and no break; GetCodeAttributes may replace them for
                // a known code.
                int colour = 15;

                // A sideshot with no code, or with a station-type code, takes the station code
                // that duplicates holds.
                if (rawObservation.purpose == "sideshot" && !string.IsNullOrEmpty(duplicates.StationCode))
                {
                    if (string.IsNullOrEmpty(descip) || MC_Constants.IsCodeFromStation(descip))
                    {
                        descip = duplicates.StationCode;
                    }
                }

                if (this.listCodesManager == null)
                {
                    this.listCodesManager = ListCodeSelectionManager.CreateListCodeSelectionManager(drawArea);
                }

                descip = CStools.GetValidName(descip);
                // A negative codetype means the code is not in the code list. The layer is then
                // named after the trimmed code; for a listed code, the list's break flag decides
                // whether the point is contoured.
                int codetype = this.listCodesManager.GetCodeAttributes(descip, ref layername, ref layertype, ref brkLayer, ref brk, ref colour);
                // Code-to-layer placement is skipped when merging, so a merged point stays on the
                // layer taken from the existing point; otherwise the layerId passed in becomes
                // current.
                if ((duplicates.Nextstep != NewPointDuplicateOption.PointDetailMerge) && duplicates.CodeToLayer)
                {
                    if (codetype < 0)
                    {
                        layername = descip;
                        layername = CStools.TrimLayerName(layername);
                    }
                    else
                    {
                        if (brkLayer)
                        {
                            this.gob.contour = 'Y';
                        }
                        else
                        {
                            this.gob.contour = 'N';
                        }
                    }
                    lastlayerid = GetCreateLayer(drawArea.LayerMng, drawArea.MCDMng, layername, brk, colour, layertype);
                    drawArea.LayerMng.SetCurrentLayer(layername, false);
                }
                else
                {
                    drawArea.LayerMng.SetCurrentLayer(layerId, false);
                    layername = drawArea.LayerMng.GetLayerName(drawArea.ActiveLayerID());
                }
                if (rawObservation.ptno == 0)
                {
                    rawObservation.ptno = this.App.PgmSet.NextPointNumber;
                }
                else
                {
                    this.App.PgmSet.SetFirstPointNumber(rawObservation.ptno); // set first point number and move next on after recording
                }

                // The stored code text is the bare code by default. CodePreserveAll keeps the
                // whole original text, and CodeToLineArc keeps the code plus the comment part, cut
                // to codelength.
                string pointCode = descip;
                if (duplicates.CodePreserveAll)
                {
                    pointCode = pointComment;
                }
                else if (duplicates.CodeToLineArc)
                {
                    pointCode = CodeReturn(this.codelength, descip, ptlayer, Dataud.comment);
                }

                // File imports use FastAddNewWorldPoint and interactive points use
                // AddNewWorldPoint. Both return the number actually stored, which replaces ptno.
                if (duplicates.SourceIsFile)
                {
                    rawObservation.ptno = FastAddNewWorldPoint(drawArea, drawArea.LayerMng, drawArea.MCDMng, this.gob.ef, this.gob.nf, this.gob.hf,
                        (this.gob.contour == 'Y'),
                        0, pointCode, lastlayerid, armcNo,
                        false, (duplicates.TargetOfData == NewPointDataTarget.PointsAndLayers));
                }
                else
                {
                    rawObservation.ptno = AddNewWorldPoint(drawArea, drawArea.LayerMng, drawArea.MCDMng, this.gob.ef, this.gob.nf, this.gob.hf,
                        (this.gob.contour == 'Y'),
                        0, pointCode, lastlayerid, armcNo, 
                        true, (duplicates.TargetOfData == NewPointDataTarget.PointsAndLayers));
                }
                duplicates.NewPointCount++;
                if (rawObservation.lastpt == 0)
                {
                    rawObservation.lastpt = rawObservation.ptno;
                }
                // The layer recorded is the one chosen for this point, or the caller's layerId
                // when none was chosen.
                StorePointDetail(((lastlayerid == 0) ? layerId : lastlayerid), rawObservation.ptno);

                this.obs_code.laststr = this.gob.stringnum; // record for EX TP sequences
                Tools.StrCopy(ref this.obs_code.code, descip); // for EX TP sequences

                // The symbol for the code is added once per tool instance, and a successful add
                // counts towards the rebuild.
                this.MajorRedrawRequired += AddSymbolLinestyle(drawArea.MCDMng, "Symbol", descip);
                // String handling runs only for codes that carried a positive string number, and
                // only when code-to-line/arc is enabled.
                if (this.gob.stringnum > 0 && duplicates.CodeToLineArc)
                { // do we have a string and add elements

                    uint ptno1 = rawObservation.ptno;
                    uint ptno2 = 0;
                    uint ptnormc = 0;
                    uint th = 0;
                    DrawLine line = null;

                    // find the processed command string
                    th = ptno1;
                    // For a string that already has points 10 then 11, storing 12 returns ptno2 =
                    // 11 and ptnormc = 10. th stays 12, or becomes the first point 10 when the
                    // command is exactly "C". The first point of a string returns 0.
                    ptno2 = this.GetCodeCommandPoints(ref th, ref ptnormc, descip, this.gob.stringnum, pointCoverage, layername);

                    switch (((!string.IsNullOrEmpty(pointCoverage) && pointCoverage.Length > 0)) ? pointCoverage[0] : ' ')
                    {
                        // Closing: joins the previous point to the new one, then th to the new
                        // one, which is the first point of the string when th was switched.
                        case 'C':
                            if (this.gob.stringnum > 0 && ptno2 != 0 && ptno1 != 0)
                            {
                                MCfilept fpt2 = drawArea.mcd.GetFilePoint(ptno2);
                                MCfilept fpt1 = drawArea.mcd.GetFilePoint(ptno1);
                                if (fpt2 != null && fpt1 != null && !duplicates.CodeToString)
                                {
                                    line = new DrawLine(drawArea);
                                    line.SetPoint(Tool.LINE_FROM, ptno2, fpt2);
                                    line.SetPoint(Tool.LINE_TO, ptno1, fpt1);
                                    this.CreateNewUniqueLine(line, ptno2, ptno1); // if required add a line
                                }

                                fpt2 = drawArea.mcd.GetFilePoint(th);
                                fpt1 = drawArea.mcd.GetFilePoint(ptno1);
                                if (fpt2 != null && fpt1 != null && !duplicates.CodeToString)
                                {
                                    line = new DrawLine(drawArea);
                                    line.SetPoint(Tool.LINE_FROM, th, fpt2);
                                    line.SetPoint(Tool.LINE_TO, ptno1, fpt1);
                                    this.CreateNewUniqueLine(line, th, ptno1); // if required add a line
                                }
                            }
                            break;

                        // Right turn: joins the previous point to the new one, then adds a fourth
                        // corner at new + third-last - previous. For example, 10 at (0,0), 11 at
                        // (10,0) and 12 at (10,5) give a corner at (0,5) with null height.
                        case 'R':
                            if (this.gob.stringnum > 0 && ptno2 != 0 && ptno1 != 0)
                            { // a right turn    
                                MCfilept fpt2 = drawArea.mcd.GetFilePoint(ptno2);
                                MCfilept fpt1 = drawArea.mcd.GetFilePoint(ptno1);
                                if (fpt2 != null && fpt1 != null && !duplicates.CodeToString)
                                {
                                    line = new DrawLine(drawArea);
                                    line.SetPoint(Tool.LINE_FROM, ptno2, fpt2);
                                    line.SetPoint(Tool.LINE_TO, ptno1, fpt1);
                                    this.CreateNewUniqueLine(line, ptno2, ptno1); // if required add a line
                                }

                                MCfilept fpt3 = drawArea.mcd.GetFilePoint(ptnormc);
                                if (fpt3 == null)
                                {
                                    break;
                                }
                                this.gob.ef = fpt1.east + fpt3.east - fpt2.east;
                                this.gob.nf = fpt1.north + fpt3.north - fpt2.north;
                                this.gob.hf = (float)this.App.PgmSet.NULLHeightWorld;
                                uint newptno1 = AddNewWorldPoint(drawArea, drawArea.LayerMng, drawArea.MCDMng, this.gob.ef,
                                    this.gob.nf, this.gob.hf, (this.gob.contour == 'Y'),
                                    0,
                                    this.CodeReturn(this.codelength, descip, ptlayer, Dataud.comment),
                                    lastlayerid, 0,
                                    true, true);
                                this.StorePointDetail(0, newptno1);

                                // The derived corner and then the third-last point are appended to
                                // the path, so the path data closes the rectangle back to its
                                // start.
                                this.SetLastCodeCommandPoints(newptno1, descip, this.gob.stringnum); // record the new point to string (use old last)
                                this.SetLastCodeCommandPoints(ptnormc, descip, this.gob.stringnum); // replace the previous last

                                MCfilept fpt4 = drawArea.mcd.GetFilePoint(newptno1);
                                fpt1 = drawArea.mcd.GetFilePoint(th);
                                // The remaining two sides are drawn: corner to th (the new point
                                // here) and corner to the third-last point.
                                if (!(fpt4 == null || fpt1 == null || duplicates.CodeToString))
                                {
                                    line = new DrawLine(drawArea);
                                    line.SetPoint(Tool.LINE_FROM, newptno1, fpt4);
                                    line.SetPoint(Tool.LINE_TO, th, fpt1);
                                    this.CreateNewUniqueLine(line, newptno1, th); // if required add a line
                                    line = new DrawLine(drawArea);
                                    line.SetPoint(Tool.LINE_FROM, newptno1, fpt4);
                                    line.SetPoint(Tool.LINE_TO, ptnormc, fpt3);
                                    this.CreateNewUniqueLine(line, newptno1, ptnormc); // if required add a line
                                }
                            }

                            break;

                        // Arc through the third-last, previous and new points: any drawn line
                        // between the first two is removed, the centre is found by
                        // SurveyMaths.centre and stored as a non-contoured point with null height,
                        // and the arc is drawn between the outer points.
                        case 'A':
                            double[] x = new double[3];
                            double[] n = new double[3];
                            double easttemp = 0.0;
                            double northtemp = 0.0;
                            double Axx = 0.0;
                            double Ayy = 0.0;
                            double xlow = 0.0;
                            double nlow = 0.0;
                            double tangle = 0.0;
                            Entity tempEnt;

                            MCfilept fpttemp3 = drawArea.mcd.GetFilePoint(ptnormc);
                            MCfilept fpttemp2 = drawArea.mcd.GetFilePoint(ptno2);
                            MCfilept fpttemp1 = drawArea.mcd.GetFilePoint(ptno1);
                            if (fpttemp3 == null || fpttemp2 == null || fpttemp1 == null)
                            {
                                break;
                            }
                            if (!duplicates.CodeToString)
                            {
                                tempEnt = drawArea.LayerMng.FindEntity(ptnormc, ptno2, typeof(DrawLine));
                                if (tempEnt == null)
                                {
                                    tempEnt = drawArea.LayerMng.FindEntity(ptno2, ptnormc, typeof(DrawLine));
                                }
                                drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, tempEnt);
                            }
                            SurveyMaths.centre(fpttemp3.east, fpttemp3.north, fpttemp2.east, fpttemp2.north, fpttemp1.east, fpttemp1.north, ref easttemp, ref northtemp, ref tangle);
                            x[0] = fpttemp3.east; n[0] = fpttemp3.north;
                            x[1] = fpttemp2.east; n[1] = fpttemp2.north;
                            x[2] = fpttemp1.east; n[2] = fpttemp1.north;


                            this.gob.ef = easttemp;
                            this.gob.nf = northtemp;
                            this.gob.hf = (float)this.App.PgmSet.NULLHeightWorld;
                            uint newptno = AddNewWorldPoint(drawArea, drawArea.LayerMng, drawArea.MCDMng, this.gob.ef,
                                this.gob.nf, this.gob.hf, false,
                                0, this.CodeReturn(this.codelength, descip, ptlayer, Dataud.comment),
                                lastlayerid, 0,
                                true, true);
                            this.StorePointDetail(0, newptno);

                            string carc;
                            carc = "A";
                            // The bearings from the centre to each of the three points feed
                            // included_angle; a result of 0 switches carc to "C", which swaps the
                            // arc's start and end points.
                            SurveyMaths.polar(x[0] - easttemp, n[0] - northtemp, ref xlow, ref nlow);
                            SurveyMaths.polar(x[1] - easttemp, n[1] - northtemp, ref Axx, ref nlow);
                            SurveyMaths.polar(x[2] - easttemp, n[2] - northtemp, ref Ayy, ref nlow);
                            if (SurveyMaths.included_angle(xlow, Ayy, Axx) == 0)
                            {
                                carc = "C";
                            }


                            if (!duplicates.CodeToString)
                            {
                                MCfilept f = drawArea.mcd.GetFilePoint(newptno);
                                Draw2PointArc arc = null;
                                if (carc == "C")
                                {
                                    arc = new Draw2PointArc(drawArea, fpttemp1.east, fpttemp1.north,
                                        fpttemp3.east, fpttemp3.north, f.east, f.north);
                                    arc.SetPointNo(0, ptno1);
                                    arc.SetPointNo(1, newptno);
                                    arc.SetPointNo(2, ptnormc);
                                }
                                else
                                {
                                    arc = new Draw2PointArc(drawArea, fpttemp3.east, fpttemp3.north,
                                        fpttemp1.east, fpttemp1.north, f.east, f.north);
                                    arc.SetPointNo(0, ptnormc);
                                    arc.SetPointNo(1, newptno);
                                    arc.SetPointNo(2, ptno1);
                                }
                                arc.Invalidate();
                                arc.AddObjectToDrawingAndMC();
                            }

                            // The path is wound back twice, then given the new end point and the
                            // centre tagged with carc, so the path data holds an arc instead of
                            // two straight steps.
                            this.RemoveLastCodeCommandPoints(descip, this.gob.stringnum); // record the previous last
                            this.RemoveLastCodeCommandPoints(descip, this.gob.stringnum); // replace the previous last (when adding more points)
                            this.SetLastCodeCommandPoints(ptno1, descip, this.gob.stringnum); // record the new last
                            this.SetLastCodeCommandPoints(newptno, descip, this.gob.stringnum, carc); // replace middle sequence point

                            break;

                        default:
                            // Without a "C" command, th is still the new point, so this joins the
                            // previous point to the new one. The first point of a string has ptno2
                            // 0 and draws nothing.
                            if (this.gob.stringnum > 0 && ptno2 != 0 && ptno2 != th)
                            { // do we have a closing point
                                if (!duplicates.CodeToString)
                                {
                                    MCfilept fpt4 = drawArea.mcd.GetFilePoint(ptno2);
                                    MCfilept fpt1 = drawArea.mcd.GetFilePoint(th);
                                    if (fpt4 != null && fpt1 != null)
                                    {
                                        line = new DrawLine(drawArea);
                                        line.SetPoint(Tool.LINE_FROM, ptno2, fpt4);
                                        line.SetPoint(Tool.LINE_TO, th, fpt1);
                                        this.CreateNewUniqueLine(line, ptno2, th); // close the string
                                    }
                                }
                            }
                            break;
                    }
                }
                if (!duplicates.SourceIsFile)
                {
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock()); // save for undo, // then redraw and save mcd
                }
            }

            if (!duplicates.SourceIsFile && this.MajorRedrawRequired > 0)
            {
                drawArea.PostCommandRebuild();
            }

            return true;
        }

        /// <summary>
        /// Creates a display layer whose mcd record is written later. A linestyle is attached only
        /// when AddSymbolLinestyle returns 1, that is, the first time this instance adds that
        /// linetype, and only when its symbol index is found.
        /// </summary>
        private long CreateLayer(LayerManager LayerMng, MCDManager MCDMng, string layername, bool brk, int colour, string linetype)
        {
            long lid = MCDMng.CreateNewLayerMCDAndDisplayList(LayerMng, LayerTypes.Display, layername, false, brk, colour, true /* automatically write to mcd later*/);
            if (AddSymbolLinestyle(MCDMng, "Linestyle", linetype) == 1)
            {
                this.MajorRedrawRequired++;
                int linestyleIndexIn = MCDMng.GetSymbolIndex(MC_Constants.SymbolType.Linestyle, linetype);
                if (linestyleIndexIn > -1)
                {
                    MCDMng.UpdateLayerSymbol(LayerMng, lid, linestyleIndexIn);
                }
            }
            return lid;
        }

		/// <summary>
		/// Looks for an existing layer first by mcd name, then by display-layer name. A new one is
		/// created only when both lookups fail, inside the running undo command if there is one, or
		/// else in its own "Create.Point.Layer" command.
		/// </summary>
		public long GetCreateLayer(LayerManager LayerMng, MCDManager MCDMng, string layername, bool brk, int colour, string linetype)
		{
			// return existing layer
            MClayer mcl = MCDMng.GetMCLayerByName(layername);
            if (mcl != null)
            {
                return mcl.ID;
            }
			long id = LayerMng.GetLayerID(layername);
            if (id < 0)
            {
                if (UndoRedoManager.IsCommandActive)
                {
                    id = CreateLayer(LayerMng, MCDMng, layername, brk, colour, linetype);
                }
                else
                {
                    using (UndoRedoManager.Start("Create.Point.Layer"))
                    {
                        id = CreateLayer(LayerMng, MCDMng, layername, brk, colour, linetype);
                        UndoRedoManager.Commit();
                    }
                }
            }
			return id;
		}
		/// <summary>
		/// Returns 1 only when the name is new to this instance and Add_Symbol_To_Drawing succeeds.
		/// An empty name or func, a repeated name or an unknown func returns 0. The name is
		/// recorded before the add, so a failed add is not attempted again.
		/// </summary>
		private int AddSymbolLinestyle(MCDManager MCDMng, string func, string name)
		{
			if(string.IsNullOrEmpty(name))
			{
				return 0;
			}
			if(string.IsNullOrEmpty(func))
			{
				return 0;
			}
			int ret = 0;

			switch (func)
			{
				case "Symbol":
                    if (this.codesUsed == null)
                    {
                        this.codesUsed = new System.Collections.Generic.Dictionary<string, bool>();
                    }
                    if (this.codesUsed.ContainsKey(name))
                    {
                        break;
                    }
                    
                    this.codesUsed.Add(name, true);
                    if (MCDMng.Add_Symbol_To_Drawing(func, name))
					{
						ret = 1;
					}
					break;
				case "Linestyle":
                    if (this.linestylesUsed == null)
                    {
                        this.linestylesUsed = new System.Collections.Generic.Dictionary<string, bool>();
                    }
                    if (!this.linestylesUsed.ContainsKey(name))
                    {
                        this.linestylesUsed.Add(name, true);
                        if (MCDMng.Add_Symbol_To_Drawing(func, name))
                        {
                            ret = 1;
                        }
                    }
					break;
			}
			return ret;
		}

		/// <summary>
		/// Runs after CreateNewPoint returned false. Once StepForward("AfterNewPoint") runs,
		/// Nextstep None returns false at once. Otherwise the drawing zooms to and selects the
		/// point in question and runs the duplicate tool; an empty post-back sets cancel and
		/// returns false, and loaded answers return true.
		/// </summary>
		public bool DuplicatePointProcess(DrawAreaControl drawArea,
			InstrumentSetup instrumentSetup,
			Observation obs,
			PointDuplicates pointDuplicateData, ref bool cancel)
		{

			pointDuplicateData.StepForward("AfterNewPoint");

			if(pointDuplicateData.Nextstep == NewPointDuplicateOption.None)
			{
				return false;
			}

			string command = "";
			uint pt = 0;
			// Only the point-number and coordinate prompts set a command. Any other step leaves an
			// empty command and point 0.
			if(pointDuplicateData.Nextstep == NewPointDuplicateOption.PromptOrProcessPointNo)
			{
				command = "PointNumber";
				pt = pointDuplicateData.CurrentPointNo;
			}
			else if(pointDuplicateData.Nextstep == NewPointDuplicateOption.PromptOrProcessPointCoordinates)
			{
				command = "PointCoordinates";
				pt = pointDuplicateData.CurrentDuplicateCoordPointNo;
			}

			// PointStart is moved on to the number returned by SetNextAvailablePointNo before the
			// prompt opens.
			uint nextpt = drawArea.mcd.SetNextAvailablePointNo(pointDuplicateData.PointStart);
			pointDuplicateData.PointStart = nextpt;


			drawArea.CommandZoomScale(new ZoomAttributes(1.0f, pt, true));
			drawArea.LayerMng.SelectObject(pt);
			drawArea.ReDrawAll();
			drawArea.SetPostBackData(pointDuplicateData.GetFormData(command));

            ToolDuplicatePoint tp = new ToolDuplicatePoint(this.App, command, 83);
            
            drawArea.ToolMng.StartToolEx(tp, drawArea);
            if (drawArea.PostBackMng.Count() > 0)
			{
				pointDuplicateData.LoadFromTool(command, drawArea.GetPostBackData());
				// After a point-number answer, the observation's number is worked out again from
				// the loaded choice and the next free number.
				if(command == "PointNumber")
				{
					obs.ptno = pointDuplicateData.GetNextPointNoDuplicate(obs.ptno, drawArea.mcd.GetNextAvailablePointNo());
				}
			}
			else
			{
				cancel = true;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Does nothing unless StorePointDetails is set. Zero ids are ignored, and repeated ids are
		/// stored once.
		/// </summary>
		public void StorePointDetail(long layerId, uint pointNo)
		{
			if(this.StorePointDetails == false)
			{
				return;
			}
			if(pointNo != 0)
			{
				if(this.PointsUsed.ContainsKey(pointNo) == false)
				{
					this.PointsUsed.Add(pointNo, true);
				}
			}
			if(layerId != 0)
			{
				if(this.LayersUsed.ContainsKey(layerId) == false)
				{
					this.LayersUsed.Add(layerId, true);
				}
			}
		}

		/// <summary>
		/// Walks every PointCode in list order and builds one polyline from each PointCodeString
		/// whose string number differs from the entry just before it in the same code. Entries
		/// without path data are skipped.
		/// </summary>
		public bool CreateStrings(DrawAreaControl drawArea, PointDuplicates duplicates)
		{
			bool ret = false;
            PointCode code = null;
            PointCodeString strHolder = null;
            if(this.codestringList == null || this.codestringList.Count == 0)
			{
				return ret;
			}
			int i = 0;

			uint ptno2;
            code = this.codestringList[i];

			ptno2 = 0;
			while(code != null)
			{

				int numberCheck = -1;
                for (int jj = 0; jj < code.str.Count; jj++)
				{
                    strHolder = code.str[jj];
					ptno2 = strHolder.tpptno; // final point if closed ans, exist in string in string
					if(numberCheck != strHolder.strno)
					{
                        if (strHolder.PathData != null)
						{
                            CreateString(drawArea, duplicates, strHolder.PathData, ptno2);
						}
						numberCheck = strHolder.strno;
					}
				}

				i++;
				if(this.codestringList.Count <= i)
				{
					break;
				}
				code = this.codestringList[i];
			}
			return ret;
		}

        /// <summary>
        /// Builds one polyline layer named after the path's layer name, lets LayerMng create the
        /// string from the path points, then names the layer from the path's string name, type and
        /// the returned name.
        /// </summary>
        private void CreateString(DrawAreaControl drawArea, PointDuplicates duplicates, JaltaRa.DrawPathBase pathData, uint closePoint)
        {
            double minE = 0;
            double minN = 0;
            bool connectExisting = false;

            Layer layer = drawArea.TheLayers.CreateNewLayerTypePolyline(pathData.LayerName);

            string name = drawArea.LayerMng.CreateNewString(
                drawArea,
                layer,
                pathData,
                connectExisting,
                ref minE,
                ref minN);

            layer.SetAttributes(pathData.StringName, 
                pathData.StringType, 
                pathData.LayerName,
                name);
        }

		/// <summary>
		/// Runs only when layers were recorded and a results selection was requested. It creates a
		/// system layer under the next free selection name, holding the sorted layer ids and, if
		/// any points were recorded, their numbers turned into range strings and then a points
		/// array.
		/// </summary>
		public bool CreatePointSelection(DrawAreaControl drawArea, PointDuplicates duplicates)
		{
			bool ret = false;
			if(this.LayersUsed.Count > 0 && duplicates.ResultsPointSelection)
			{
				string[] PointsUsedIn = null;
				string selectionString = "";
				System.Collections.ArrayList pointsIn = new System.Collections.ArrayList();
				bool usepoints = false;
				if(this.PointsUsed.Count > 0)
				{
					usepoints = true;
					PointsUsedIn = Utility.GetPointNumberRangeStrings(this.PointsUsed.Keys.GetEnumerator());
					selectionString = Utility.GetPointSelectionString(this.App.PgmSet, null, PointsUsedIn);
					Utility.UpdatePointSelectionPointsArray(this.App.PgmSet, selectionString, pointsIn);
				}

				string selectionname = drawArea.LayerMng.GetNextPointSelectionName(duplicates.ResultsPointSelectionName);
				long lid = drawArea.CreateNewLayerMCDAndDisplayList(
					LayerTypes.System,
					MC_Convert.FullLayerRangeName(selectionname),
					usepoints, false, 15, false);
				LayerTypeSystem layer = (LayerTypeSystem)drawArea.LayerMng.GetSystemLayer(lid);
				if(layer != null)
				{
					layer.AddPointSelectionLayers(Utility.GetSortedArrayList(this.LayersUsed.GetKeyList().GetEnumerator()));
					if(usepoints)
					{
						layer.AddPointSelectionPoints(pointsIn);
					}
				}
				ret = true;
			}
			return ret;
		}
		/// <summary>
		/// Trims and upper-cases the code, hands it to codeparse, and maps the returned contour
		/// value: 0 to 'N', 1 to 'Y', and anything else to the default char.
		/// </summary>
		private char codeSplit(Utility_Data ud, char fromwhere, string entrycode, ref string c, ref string sc, ref string so, ref string sdi, ref int stringnum)
		{
			int cont = 0;
			char tmpreturn = new char();
			c = entrycode.Trim().ToUpper();
			codeparse(ud, 1, ref c, ref stringnum, ref cont, ref sc, ref so, ref sdi);
			if(cont == 0)
			{
				tmpreturn = 'N';
			}
			else if(cont == 1)
			{
				tmpreturn = 'Y';
			}
			return(tmpreturn);
		}


		/// <summary>
		/// First keeps only the first comment-or-space, the first command and the first diff-point
		/// separator, dropping later ones: with a space as comment, "A B C" becomes "A BC". It then
		/// splits on the separators: the first token is the code, and each later token goes to
		/// sout1, sout2 or sout3 according to the separator before it.
		/// </summary>
		private void codeparse(Utility_Data ud, ushort func, ref string codeReturn, ref int stringNumReturn, ref int contourReturn, ref string sout1, ref string sout2, ref string sout3)
		{
			int numstring = 0;
			char carr0 = 'a';
			string cout = "";
			string tstring;
			char[] t1 = new char[256];
			string t;
			int i;
			int filteredCount;


			// Null, empty or blank input is parsed as "BASE".
			if(string.IsNullOrEmpty(codeReturn) == false)
			{
				t = codeReturn.Trim();
			}
			else
			{
				t = "BASE";
			}

			if(string.IsNullOrEmpty(t))
			{
				t = "BASE";
			}

			filteredCount = 0;
			bool[] filterfound = new bool[3];
			for(i = 0; i < t.Length; i++)
			{
				char c = t[i];
				if((c == ud.comment) || (c == ' '))
				{
					if(filterfound[0])
					{
						continue;
					}
					filterfound[0] = true;
				}
				else if(c == ud.command)
				{
					if(filterfound[1])
					{
						continue;
					}
					filterfound[1] = true;
				}
				else if(c == ud.diffpt)
				{
					if(filterfound[2])
					{
						continue;
					}
					filterfound[2] = true;
				}
				// The filter buffer holds 256 chars; characters past that are counted in filteredCount but
				// not stored, so very long codes are silently truncated.
				if(filteredCount < t1.Length)
				{
					t1[filteredCount] = c;
				}
				filteredCount++;
			}
			int filteredLength = Tools.StrLen(t1);
			Tools.StringFromArray(ref t, t1, filteredLength);

			// maxlen starts as the string-number length and is handed back as the contour value,
			// so it reaches the caller unchanged unless controldesc rewrites it.
			int maxlen = ud.length;
			int n = 0;

			Tools.StrCopy(ref sout1, "");
			Tools.StrCopy(ref sout2, "");
			Tools.StrCopy(ref sout3, "");


			do
			{
				i = 0;
				System.Text.StringBuilder tmpstring = new System.Text.StringBuilder();
				// Reads one token up to the next separator, newline or terminating zero. n counts
				// its characters against the filtered length.
				while((t1[i] != ud.command) && (t1[i] != ud.comment) && (t1[i] != ud.diffpt) && (t1[i] != ' ') && (t1[i] != '\n') && (t1[i] != 0))
				{
					tmpstring.Append(t1[i]);
					i++;
					n++;
				}
				if(tmpstring.Length > 0)
				{
					if(carr0 == 'a')
					{
						// Only the first token can carry a string number: in prefix mode when it
						// starts with a digit and ends with a letter, in suffix mode when it ends
						// with a digit and starts with a letter. Any other token is kept as the
						// code unchanged.
						if((ud.StringIsPrefixed) && ((Char.IsDigit(tmpstring[0]) == true) && (Char.IsDigit(tmpstring[tmpstring.Length - 1]) == false)) ||
							((ud.StringIsSuffixed) && (Char.IsDigit(tmpstring[tmpstring.Length - 1]) == true && Char.IsDigit(tmpstring[0]) == false)))
						{

							char[] stringarray = new char[tmpstring.Length];
							Tools.StringToArray(ref stringarray, tmpstring.ToString(), tmpstring.Length);
							controldesc(ud, ref stringarray, ref numstring, ref maxlen);
							Tools.StringFromArray(ref cout, stringarray, Tools.StrLen(stringarray));
						}
						else
						{
							cout = tmpstring.ToString();
						}
					}
					else if(carr0 == ud.command)
					{
						Tools.StrNCopy(ref sout1, tmpstring.ToString(), Tools.StrLen(tmpstring.ToString()));
					}
					else if((carr0 == ud.comment) || (carr0 == ' '))
					{
						Tools.StrNCopy(ref sout2, tmpstring.ToString(), Tools.StrLen(tmpstring.ToString()));
					}
					else if(carr0 == ud.diffpt)
					{
						Tools.StrNCopy(ref sout3, tmpstring.ToString(), Tools.StrLen(tmpstring.ToString()));
					}
				}

				// The separator that ended the token decides where the next token goes. n skips
				// over it and t1 is refilled from the rest of the filtered text, until a zero or
				// newline ends the loop.
				carr0 = t1[i];
				if(n < filteredLength)
				{
					n++;
					tstring = t.Substring(n);
					Tools.StringToArray(ref t1, tstring, tstring.Length);
				}
			}
			while((carr0 != 0) && ((carr0 != '\n')));
			stringNumReturn = numstring;
			contourReturn = maxlen;
			// An empty code yields DataRecorderNoCode instead of an empty string.
			if(string.IsNullOrEmpty(cout) == false)
			{
				codeReturn = cout;
			}
			else
			{
				codeReturn = MC_Constants.DataRecorderNoCode; // no update
			}
		}

		/// <summary>
		/// Splits a string number and contour digit from code d in place. On entry c holds the
		/// string-number length z; on exit s holds the string number and c holds the contour digit,
		/// or 2 when the contour digit is absent. Prefix modes other than s, S, P and p leave s and
		/// c unchanged.
		/// </summary>
		private void controldesc(Utility_Data ud, ref char[] d, ref int s, ref int c)
		{
			int n;
			int z;
			int sa;
			int az;
			int sl;
			char[] tstring = new char[256];
			try
			{
				if(ud.length > 0)
				{
					sa = 0;
					z = c;
					n = 0;
					az = Tools.StrLen(d) - 1 - z;
					sl = Tools.StrLen(d);
					Tools.MemSet(ref tstring, tstring.Length, 0);
					switch(ud.prefix)
					{
						case 's':
						case 'S':
							// Suffix form with z = 2: "KERB121" has a digit at len-1-z, so c = 1,
							// s = 12 from the z digits before the last, and d is cut to "KERB". In
							// "KERB5" that position is 'R', so c = 2, s = 5 from the digits among
							// the last z characters, and those digits are removed.
							if((az >= 0) && (Char.IsDigit(d[Tools.StrLen(d) - 1])))
							{
								if(Char.IsDigit(d[az]))
								{
									// Subtracting 48 turns the ASCII digit into its value, for
									// example '1' to 1.
									c = d[Tools.StrLen(d) - 1] - 48;
									for(n = 0; n < z; n++)
									{
										tstring[n] = d[Tools.StrLen(d) - 1 - z + n];
									}
									s = Tools.MCatoi(tstring);
									d[Tools.StrLen(d) - 1 - z] = '\0';
								}
								else
								{
									c = 2;
									sa = 0;
									for(n = 0; n < z; n++)
									{
										if(Char.IsDigit(d[Tools.StrLen(d) - z + n]))
										{
											tstring[sa] = d[Tools.StrLen(d) - z + n];
											sa++;
										}
									}
									s = Tools.MCatoi(tstring);
									for(n = 0; n < z; n++)
									{
										if(Char.IsDigit(d[Tools.StrLen(d) - z + n]))
										{
											d[Tools.StrLen(d) - z + n] = '\0';
										}
									}
								}
							}
							else
							{
								s = 0;
								c = 2;
							}
							break;
						case 'P':
						case 'p':
							// Prefix form with z = 2: "121KERB" has a digit at index z, so c = 1,
							// s = 12 from the first z characters, and d keeps everything from the
							// first non-digit, "KERB". In "5KERB" index z is 'E', so c = 2, s = 5,
							// and d is again "KERB".
							if((az >= 0) && (Char.IsDigit(d[0])))
							{
								if(Char.IsDigit(d[z]))
								{
									sa = 0;
									c = d[z] - 48;
									for(n = 0; n < z; n++)
									{
										if(Char.IsDigit(d[n]))
										{
											tstring[sa] = d[n];
											sa++;
										}
									}
									s = Tools.MCatoi(tstring);
									Boolean foundstring = false;
									System.Text.StringBuilder tmpbuilder2 = new System.Text.StringBuilder();
									for(n = 0; n < sl; n++)
									{
										if(!Char.IsDigit(d[n]))
										{
											foundstring = true;
										}
										if(foundstring)
										{
											tmpbuilder2.Append(d[n]);
										}
									}
									Tools.StringToArray(ref d, tmpbuilder2.ToString(), tmpbuilder2.Length);
								}
								else
								{
									c = 2;
									sa = 0;
									for(n = 0; n < z; n++)
									{
										if(Char.IsDigit(d[n]))
										{
											tstring[sa] = d[n];
											sa++;
										}
									}
									s = Tools.MCatoi(tstring);
									Boolean foundstring = false;
									System.Text.StringBuilder tmpbuilder2 = new System.Text.StringBuilder();
									for(n = 0; n < sl; n++)
									{
										if(!Char.IsDigit(d[n]))
										{
											foundstring = true;
										}
										if(foundstring)
										{
											tmpbuilder2.Append(d[n]);
										}
									}
									Tools.StringToArray(ref d, tmpbuilder2.ToString(), tmpbuilder2.Length);
								}
							}
							else
							{
								s = 0;
								c = 2;
							}
							break;
					}
				}
			}
			catch(Exception e)
			{
				Base.MessageBox.Show(e.Message, "PointEditor.controldesc Error");
			}
		}

		/// <summary>
		/// A point of 0 makes the shared worker wind the string's path back by one step.
		/// </summary>
		private void RemoveLastCodeCommandPoints(string cd, int str)
		{
			SetLastCodeCommandPoints(0, cd, str, null);
		}
		private void SetLastCodeCommandPoints(uint pt, string cd, int str)
		{
			SetLastCodeCommandPoints(pt, cd, str, null);
		}
		/// <summary>
		/// Only the first PointCode whose cd matches is searched. Within it, the first entry with
		/// the string number gets a GoBack for point 0, a plain point when arcType is empty, or an
		/// arc centre tagged with arcType. An unknown code or string number changes nothing.
		/// </summary>
		private void SetLastCodeCommandPoints(uint pt, string cd, int str, string arcType)
		{
            PointCode code = null;
            PointCodeString strHolder = null;

			if(this.codestringList == null)
			{
				return;
			}

			int i = 0;
            if (this.codestringList.Count > 0)
            {
                code = this.codestringList[i];
            }

			while(code != null)
			{
				if(code.cd == cd)
				{
					for(int n = 0; n < code.str.Count; n++)
					{
                        strHolder = code.str[n];
						if(strHolder != null && strHolder.strno == str)
						{
                            if (pt == 0)
							{
                                strHolder.PathData.GoBack();
								return;
							}
							if(string.IsNullOrEmpty(arcType))
							{
                                strHolder.PathData.AddPoint(pt);
							}
							else
							{
                                strHolder.PathData.AddArcCentrePoint(pt, arcType);
							}
							return;
						}
					}
					return;
				}
				i++;
				if(this.codestringList.Count <= i)
				{
					break;
				}
				code = this.codestringList[i];
			}
		}


		/// <summary>
		/// Records topt as the newest point of code cd and string str, and returns the previous
		/// newest point (0 for a new string). tppt is set to the point before that. When sc is "C",
		/// topt becomes the string's first point, which is also appended to the path. Calling it
		/// with topt 0, tppt 0 and str -1 clears the list instead.
		/// </summary>
		private uint GetCodeCommandPoints(ref uint topt, ref uint tppt, string cd, int str, string sc, string layerName)
		{
            PointCode code = null;
            PointCodeString strHolder = null;

			if(this.codestringList == null)
			{
                this.codestringList = new UndoRedoList<PointCode>();
			}

			if((topt == 0) && (tppt == 0) && (str == -1))
			{
				this.codestringList.Clear();
				return 0;
			}

			tppt = 0;
			int i = 0;

            if (this.codestringList.Count > 0)
            {
                code = this.codestringList[i];
            }
			while(code != null)
			{
				if(code.cd == cd)
				{
					for(int n = 0; n < code.str.Count; n++)
					{
                        strHolder = code.str[n];
						if(strHolder != null && strHolder.strno == str)
						{
                            tppt = strHolder.tpptno;
							// The older newest point moves down into tpptno and is returned, so
							// three consecutive calls keep the last three points of the string.
							uint previousTop = strHolder.tpptno = strHolder.ptno;
                            strHolder.ptno = topt;
                            strHolder.PathData.AddPoint(topt);
							if(sc == "C")
							{
                                topt = strHolder.fptno;
                                strHolder.PathData.AddPoint(topt);
							}
							return previousTop;
						}
					}

                    // A known code with a new string number gets a new entry whose first, latest
                    // and path start are all topt.
                    strHolder = new PointCodeString();
                    code.str.Add(strHolder);
                    strHolder.PathData = new DrawPath(topt, layerName, cd);
                    strHolder.strno = str;
                    strHolder.fptno = strHolder.ptno = topt;
                    strHolder.tpptno = 0;
					if(sc == "C")
					{
                        topt = strHolder.fptno;
                        strHolder.PathData.AddPoint(topt);
					}
					if(sc == "R")
					{
                        tppt = strHolder.tpptno;
                        strHolder.PathData.AddPoint(tppt);
					}
					return 0;
				}
				i++;
				if(this.codestringList.Count <= i)
				{
					break;
				}
                code = this.codestringList[i];
            }

            // An unknown code is appended to the list with its first string entry, set up the same
            // way as a new string under a known code.
            code = new PointCode();
            this.codestringList.Add(code);
            strHolder = new PointCodeString();
            code.str.Add(strHolder);
            strHolder.PathData = new JaltaRa.DrawPathBase(topt, layerName, cd);
            code.cd = cd;
            strHolder.strno = str;
            strHolder.fptno = strHolder.ptno = topt;
            strHolder.tpptno = 0;
			if(sc == "C")
			{
                topt = strHolder.fptno;
                strHolder.PathData.AddPoint(topt);
			}
			if(sc == "R")
			{
                tppt = strHolder.tpptno;
                strHolder.PathData.AddPoint(tppt);
			}
			return 0;
		}

        /// <summary>
        /// Joins code and comment with a space and cuts the result to size when size is positive.
        /// For example, size 16 with "KERB" and "TOP OF KERB EDGE" gives "KERB TOP OF KERB".
        /// </summary>
        private string CodeReturn(int size, string code, string comment, char commentchar)
		{
			string tmp = code;
			if(string.IsNullOrEmpty(comment) == false)
			{
				tmp = code + " " + comment;
			}
			if((size > 0) && (tmp.Length > size))
			{
				return tmp.Substring(0, size); // truncate
			}
			return tmp;
		}


		/// <summary>
		/// Reads diff-point offsets of the form "H0.5T1.2". Splitting on H, T and R gives "", "0.5"
		/// and "1.2"; the empty piece is skipped, so the values are packed as 0.5 and 1.2. Each
		/// letter met in order then takes the next value, so H gets 0.5 and T gets 1.2.
		/// </summary>
		private void diffptparse(DrawAreaControl drawArea, string sdi, ref double dph, ref double dpt, ref double dpr)
		{
			char[] diffchar = new char[3];
			double[] diffdistance = null;
			int i;

			diffchar[0] = 'H'; // level difference
			diffchar[1] = 'T'; // trench difference
			diffchar[2] = 'R'; // right difference

			if(string.IsNullOrEmpty(sdi))
			{
				return;
			}

			string[] sdiArray = sdi.Split(diffchar);
			if(sdiArray.Length == 0)
			{
				return;
			}

			diffdistance = new double[sdiArray.Length];

			i = 0;
			foreach(string ds in sdiArray)
			{
				double distanceconv = 0.0;
				if(!string.IsNullOrEmpty(ds.Trim()))
				{
					try
					{
						// Values are read through the program's distance setting, and text that
						// fails to convert counts as 0.
						distanceconv = this.App.PgmSet.DistanceValue(ds.Trim());
					}
					catch
					{
						distanceconv = 0.0;
					}
					diffdistance[i] = distanceconv;
					i++;
				}
			}

			i = 0;
			// Only letters present in the text assign their ref outputs; the others keep the
			// values the caller passed in.
			foreach(char c in sdi)
			{
				if(diffchar[0] == c)
				{
					dph = diffdistance[i];
					i++;
				}
				else if(diffchar[1] == c)
				{
					dpt = diffdistance[i];
					i++;
				}
				else if(diffchar[2] == c)
				{
					dpr = diffdistance[i];
					i++;
				}
			}
		}
	}
}
