/*
 * Turns recorded survey observations into drawing points and the linework that joins them.
 * CreateNewPoint builds a feature code from the observation's code and description and splits it
 * with codeSplit, codeparse and controldesc into a description, string number, contour flag and
 * command words. It then computes coordinates from the instrument setup or the GPS values and
 * settles point-number and coordinate duplicates through the shared PointDuplicates state,
 * returning false whenever it stops for a prompt or a coordinate check. DuplicatePointProcess
 * shows the prompt that matches Nextstep and reports whether the observation should be retried.
 * Stored points go on a layer chosen from the code and are joined to earlier points of the same
 * code and string number, whose paths build up in codestringList for CreateStrings. PointsUsed and
 * LayersUsed, filled by StorePointDetail, feed CreatePointSelection.
 */
using Base;
using CommonSettings;
using ControlBase.CaldeLin;
using File_MCD;
using ResourcesBase;
using JaltaRa;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using static JaltaRa.DataRecorder;

namespace DrawTools
{
    /// <summary>
    /// Keeps state between CreateNewPoint calls: the working point, the per-code string paths and
    /// the symbols, linestyles, points and layers already seen. That state lasts for every
    /// observation handled by one instance.
    /// </summary>
    internal class PointEditorTool : ToolObject
    {
        /// <summary>
        /// Compared for equality with the whole modifier-key value, so it matches only when exactly
        /// this modifier set is held, not when it is combined with others.
        /// </summary>
        private const int ControlModifierKey = 0x10000;

        /// <summary>
        /// Working point reused by every call: ef/nf/hf receive the computed coordinates, contour
        /// holds 'Y', 'N' or whatever codeSplit returns, and stringnum holds the string number
        /// parsed from the code.
        /// </summary>
        private PointEditorObject gob = new PointEditorObject();
        /// <summary>
        /// strcode holds the upper-cased incoming code; after a point is stored, laststr and code
        /// record its string number and description.
        /// </summary>
        private ObservationCode obs_code = new ObservationCode();
        /// <summary>
        /// Maximum length that CodeReturn allows for a stored code; a value of zero or less
        /// disables truncation.
        /// </summary>
        private int codelength = MC_Constants.PointCodeLength;
        /// <summary>
        /// Keys are point numbers recorded by StorePointDetail and used later as the point list of
        /// CreatePointSelection.
        /// </summary>
        public Hashtable PointsUsed = new Hashtable();
        /// <summary>
        /// Keys are layer IDs recorded by StorePointDetail. The list is sorted, so
        /// CreatePointSelection receives the layers in ID order.
        /// </summary>
        public SortedList LayersUsed = new SortedList();
        /// <summary>
        /// One PointCode per description, each holding one PointCodeString per string number with
        /// its first, last and previous point numbers and its path. It is created on first use in
        /// GetCodeCommandPoints and read by CreateStrings.
        /// </summary>
        private UndoRedoList<PointCode> codestringList;
        /// <summary>
        /// Symbol names already requested. Each name is sent to Add_Symbol_To_Drawing at most once
        /// per instance, even if that request failed.
        /// </summary>
        private Dictionary<string, bool> codesUsed;
        /// <summary>
        /// Linestyle names already requested, kept with the same once-only rule as codesUsed.
        /// </summary>
        private Dictionary<string, bool> linestylesUsed;
        /// <summary>
        /// Counts the symbols and linestyles actually added during the current CreateNewPoint call.
        /// It is reset at the start of each call and triggers a rebuild at the end when above zero.
        /// </summary>
        private int MajorRedrawRequired;

        /// <summary>
        /// Supplies the layer, linestyle, contour, lock and colour attributes for a code.
        /// CreateNewPoint clears it when codes come from the loaded data and rebuilds it from the
        /// draw area when it is null.
        /// </summary>
        public ListCodeSelectionManager listCodesManager;
        /// <summary>
        /// When false, StorePointDetail records nothing, which leaves CreatePointSelection with no
        /// layers and so no selection.
        /// </summary>
        public bool StorePointDetails;
        /// <summary>
        /// Filled with the program's default string point code when CreateNewPoint finds it empty.
        /// </summary>
        public string DefaultPointCode = "";

        public PointEditorTool(DrawTools.App.AppManager appIn) : base(appIn)
        {
            ToolStart(appIn);
        }

        public PointEditorTool(DrawAreaControl drawArea) : base(drawArea.GetApp())
        {
            ToolStart((string)null, drawArea);
        }

        /// <summary>
        /// An empty or null code falls back to the program-wide default, so DefaultPointCode is
        /// never left empty by this constructor.
        /// </summary>
        public PointEditorTool(DrawAreaControl drawArea, string code) : base(drawArea.GetApp())
        {
            ToolStart((string)null, drawArea);
            if (!string.IsNullOrEmpty(code))
            {
                DefaultPointCode = code;
            }
            else
            {
                DefaultPointCode = App.PgmSet.DefaultStringPointCode;
            }
        }

        /// <summary>
        /// Uses the caller's code manager for attribute lookups unless CreateNewPoint later clears
        /// it because codes are loaded from the data.
        /// </summary>
        public PointEditorTool(DrawAreaControl drawArea, ListCodeSelectionManager codemng) : base(drawArea.GetApp())
        {
            this.ToolType = 1;
            ToolStart((string)null, drawArea);
            listCodesManager = codemng;
        }

        /// <summary>
        /// Returns false when it stops for input: a point-number prompt, a coordinates prompt, a
        /// coordinate check on a sideshot, or an existing number with prompting still pending.
        /// duplicates.Nextstep says which case applies, except at the last one, which leaves it
        /// unchanged. In every other case it returns true, including when the point is rejected as
        /// a coordinate duplicate. The same observation can be passed in again after the prompt, so
        /// the offsets it adds to the observation are applied only while Nextstep is Continue.
        /// </summary>
        public bool CreateNewPoint(DrawAreaControl drawArea, JaltaRa.DataRecorder.InstrumentSetup instrumentSetup, JaltaRa.DataRecorder.Observation rawObservation, File_MCD.PointDuplicates duplicates)
        {
            bool AllowDuplicates = duplicates.AllowDuplicates;
            bool readFromFileCode = duplicates.LoadCodes;
            long sourceLayerID = duplicates.CurrentLayerid;
            bool continueflag = true;

            MajorRedrawRequired = 0;
            long layerID = 0;
            uint newstringline = 0;
            double fre = 0, frn = 0, frh = 0;
            double offn = 0, offh = 0;
            double calccoords_offe, calccoords_offn;
            double offie, offin;
            double offds = 0, offdi = 0;
            string codeInterim = "";
            String codes = "";
            // Holds the code-parsing settings from the field settings: the width of the
            // string-number field, the prefix/suffix mode and the comment, command and diffpt
            // separator characters.
            Utility_Data ud = new Utility_Data(App.PgmSet.GetFieldSettings, "");
            if (duplicates.SourceOfData == NewPointDataSource.RecordedPoints)
            {
                // Prefix 'S' sends controldesc down its suffix branch, so recorded points read the
                // string number from the end of the description.
                ud.prefix = 'S';
            }
            string sc = "", sor = "", sdi = "";
            if (readFromFileCode)
            {
                // Clearing the manager forces a new one to be built from the draw area at the
                // attribute lookup below.
                listCodesManager = null;
            }
            if (string.IsNullOrEmpty(DefaultPointCode))
            {
                DefaultPointCode = App.PgmSet.DefaultStringPointCode;
            }
            // A named target with no number gets its number from the name. The name is kept in
            // duplicates so it can still be shown in prompts.
            if (!string.IsNullOrEmpty(rawObservation.targetPointName) && rawObservation.ptno == 0)
            {
                duplicates.CurrentPointTargetName = rawObservation.targetPointName;
                rawObservation.ptno = Utility.ToUInt32(rawObservation.targetPointName);
            }

            // The description is joined to the target code with a space unless it starts with a
            // numeric field of ud.length characters and is not entirely numeric. With a width of
            // 2, "12WALL" is appended directly, while "WALL" or "1234" is appended after a space.
            // A description of exactly ud.length digits is also appended directly.
            if (!string.IsNullOrEmpty(rawObservation.targetPointDesc))
            {
                bool codeWithTarget = true;
                uint x = 0;
                string td = rawObservation.targetPointDesc.Trim();

                if ((td.Length >= ud.length) && (uint.TryParse(td.Substring(0, ud.length), out x))) // if we have a numeric in the start of the text description it is a code
                {
                    if (td.Length == ud.length)
                    {
                        codeWithTarget = false;
                    }
                    else if (uint.TryParse(td, out x))
                    {
                        codeWithTarget = true;
                    }
                    else
                    {
                        codeWithTarget = false;
                    }
                }

                if (codeWithTarget)
                {
                    if (!string.IsNullOrEmpty(rawObservation.targetPointCode))
                    {
                        codes = rawObservation.targetPointCode + " " + td;
                    }
                    else
                    {
                        codes = td;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(rawObservation.targetPointCode))
                    {
                        codes = rawObservation.targetPointCode + td;
                    }
                    else
                    {
                        codes = td;
                    }
                }
            }
            else
            {
                codes = rawObservation.targetPointCode;
            }
            // When no code or description is given, GPS points get the "Code.STN" name and other
            // points the "Code.POINT" name. The empty-code branch below is reached only if that
            // name lookup itself returns an empty string.
            if (!string.IsNullOrEmpty(codes))
            {
                codes = codes.Trim();
            }
            else if (rawObservation.ObservationType == JaltaRa.DataRecorder.ObservationType.GPS)
            {
                codes = drawArea.NameMng.GetNameString("Code.STN", "STN");
            }
            else
            {
                codes = drawArea.NameMng.GetNameString("Code.POINT", App.PgmSet.DefaultStringPointCode);
            }
            // Defaults are reset before parsing, because the working point keeps its values from
            // the previous observation.
            gob.stringnum = 0;
            gob.contour = 'Y';

            if (Tools.StrLen(codes) == 0)
            {
                layerID = 0; // set to current layer
                obs_code.strcode = "";
            }
            else
            {
                // codeInterim receives the bare description, sc the command word, sor the word
                // after a space or comment character, and sdi the diffpt word. A contour result of
                // 2 from controldesc comes back as '\0', which counts as not contoured because
                // only 'Y' is tested later.
                codeInterim = obs_code.strcode = codes.ToUpper();
                // parse the code
                gob.contour = codeSplit(ud, 'D', obs_code.strcode, ref codeInterim, ref sc, ref sor, ref sdi, ref gob.stringnum);
            }

            // H, T and R values from the diffpt word go to fre (up/down), frn (in/out) and frh
            // (left/right) respectively.
            if (!string.IsNullOrEmpty(sdi) && duplicates.Nextstep == NewPointDuplicateOption.Continue)
            {
                diffptparse(drawArea, sdi, ref fre, ref frn, ref frh);
            }

            if (rawObservation.ObservationType == JaltaRa.DataRecorder.ObservationType.PointToPoint)
            {
                // Runs before hd and vd are read below, so point-to-point observations have their
                // distances set with the field k factors.
                rawObservation.SetHDVD(App.PgmSet.GetFieldSettings.Getkfactors());
            }

            if (rawObservation.ObservationType == JaltaRa.DataRecorder.ObservationType.PointToPoint || rawObservation.ObservationType == JaltaRa.DataRecorder.ObservationType.PointObservation)
            {
                // correct the points to the dimensions of the instrument
                double ha = rawObservation.ha;  //the horizontal angle
                double va = rawObservation.va;  // the vertical angle
                // offn starts as the horizontal distance along the line of sight and offh as the
                // vertical difference.
                offn = rawObservation.hd;
                offh = rawObservation.vd;

                // The diffpt values from the code (fre, frn, frh) are added onto the observation's
                // own offsets. A retry after a duplicate prompt finds them there already, so the
                // code is not parsed for them again.
                if (!SurveyMaths.iszero(fre) || !SurveyMaths.iszero(rawObservation.offsetUpDown))
                {
                    rawObservation.offsetUpDown += fre;
                    offh += rawObservation.offsetUpDown;
                }

                if (!SurveyMaths.iszero(frn) || !SurveyMaths.iszero(rawObservation.offsetInOut))
                {
                    rawObservation.offsetInOut += frn;
                    offn += rawObservation.offsetInOut;
                }
                // coord resolves the horizontal distance along the swung angle into east and north
                // components, which are added to the station position below.
                offie = 0.0;
                offin = 0.0;
                double hac = instrumentSetup.SwingHA(ha);
                SurveyMaths.coord(hac, offn, ref offie, ref offin);
                if (!SurveyMaths.iszero(frh) || !SurveyMaths.iszero(rawObservation.offsetLeftRight))
                {
                    rawObservation.offsetLeftRight += frh;
                    // The left/right offset is resolved at right angles to the sight line. For
                    // example, 0.5 at an angle of 90 is resolved along 180.
                    SurveyMaths.coord(hac + 90.0, rawObservation.offsetLeftRight, ref offds, ref offdi); // frh is a strafe with angle
                    offie += offds;
                    offin += offdi;
                }
                calccoords_offe = offie;
                calccoords_offn = offin;

                /* calculate the final point coordinates */
                gob.ef = instrumentSetup.e + calccoords_offe;
                gob.nf = instrumentSetup.n + calccoords_offn;

                // A prism height equal to -9, or a setup flagged as 2D, gives the null world
                // height and forces the point out of the contour.
                if (SurveyMaths.isequal(rawObservation.prismht, -9) || instrumentSetup.observation2d == 1)
                {
                    gob.hf = App.PgmSet.NULLHeightWorld;
                    gob.contour = 'N';
                }
                else
                {
                    // Height is station height plus instrument height plus vertical offset minus
                    // prism height, all computed as a float. For example, 100 + 1.5 + 2.0 - 1.8
                    // gives 101.7.
                    float calcHeight = (float)(instrumentSetup.h + instrumentSetup.instrumentHeight + (float)offh - rawObservation.prismht);
                    // The duplicates helper can change both the height and the contour flag that
                    // it returns.
                    gob.hf = duplicates.GetObservationPointHeight(calcHeight, ref gob.contour);
                }
            }
            else if (rawObservation.ObservationType == JaltaRa.DataRecorder.ObservationType.GPS)
            {
                gob.ef = rawObservation.eastGPS;
                gob.nf = rawObservation.northGPS;
                gob.hf = rawObservation.heightGPS;
                gob.hf = duplicates.GetObservationPointHeight(gob.hf, ref gob.contour);
            }
            // Keeps the incoming number before any renumbering. If it was zero, it is filled in
            // with the stored number after the point is added.
            rawObservation.lastpt = rawObservation.ptno;

            bool good_point = true;
            if (duplicates.RenumberNow())
            {
                rawObservation.ptno = duplicates.GetNextPointNo(rawObservation.ptno, drawArea.mcd.GetNextAvailablePointNo());
            }
            // Advances the duplicates step state. This must follow the renumbering check above,
            // which reads the state before the step.
            duplicates.StepForward();

            // now look for duplicates
            bool checkcoords = false;
            // Only sideshots whose code comes from a station are checked against an existing point
            // with the same number rather than treated as duplicates.
            if (rawObservation.purpose == "sideshot")
            {
                checkcoords = MC_Constants.IsCodeFromStation(codes);  // If sideshot from reference if true, determine if coordinates check towards actual coordinates in file
            }
            MCfilept p = null;
            if (rawObservation.ptno == 0)
            {
                // Asks for the next free number first, so it is ready when no prompt is needed.
                uint availpt = duplicates.GetNextPointNo(rawObservation.ptno, drawArea.mcd.GetNextAvailablePointNo(), true);
                // With a number prompt pending, the call ends here and the caller is expected to
                // show the PointNoPrompt form and retry.
                if (duplicates.PromptPointNo && !duplicates.DuplicateApplyToAllPointNo)
                {
                    duplicates.Nextstep = NewPointDuplicateOption.PointNoPrompt;
                    return false;
                }
                else
                {
                    duplicates.Nextstep = NewPointDuplicateOption.Continue;
                    rawObservation.ptno = availpt;
                }
            }
            if (rawObservation.ptno != 0)
            {
                bool seeking = true;
                // The loop repeats because the replacement number may itself be taken. It ends
                // once no stored point has the current number, leaving p null, or when overwriting
                // stops it with p still set.
                while (seeking)
                {
                    p = drawArea.mcd.GetFilePoint(rawObservation.ptno);
                    if (p != null) // found a duplicate point
                    {
                        if (checkcoords)
                        {
                            // try and checks towards actual
                            rawObservation.eChk = p.east;
                            rawObservation.nChk = p.north;
                            rawObservation.hChk = p.height;
                            rawObservation.eastGPS = gob.ef;
                            rawObservation.northGPS = gob.nf;
                            rawObservation.heightGPS = gob.hf;
                            rawObservation.purpose = "coord check";

                            duplicates.Nextstep = NewPointDuplicateOption.Continue;
                            return false;
                        }
                        else if (duplicates.Nextstep == NewPointDuplicateOption.OverwritePointNoAll ||
                            duplicates.Nextstep == NewPointDuplicateOption.OverwritePointNo)   // overwrite a duplicated point
                        {
                            break;
                        }

                        uint availpt = duplicates.GetNextPointNo(rawObservation.ptno, drawArea.mcd.GetNextAvailablePointNo(), true);
                        // When prompting for numbers is still active and no choice covers every
                        // point, the call returns false with Nextstep unchanged so the prompt can
                        // be shown.
                        if (duplicates.Nextstep != NewPointDuplicateOption.Continue &&
                            duplicates.PromptPointNo && duplicates.Nextstep != NewPointDuplicateOption.RenumberingPointNoAll)
                        {
                            return false;
                        }
                        else
                        {
                            duplicates.Nextstep = NewPointDuplicateOption.Continue;
                            rawObservation.ptno = availpt;
                        }
                    }
                    else
                        seeking = false;
                }
            }

            // Delete the point 
            if (duplicates.Nextstep == NewPointDuplicateOption.OverwritePointNoAll ||
                duplicates.Nextstep == NewPointDuplicateOption.OverwritePointNo)
            {
                if (p != null)
                {
                    Entity entity = drawArea.LayerMng.FindEntity(rawObservation.ptno);
                    if (entity != null)
                    {
                        if (duplicates.Nextstep == NewPointDuplicateOption.OverwritePointNoAll)
                        {
                            layerID = entity.LayerID;
                            drawArea.LayerMng.SetCurrentLayer(layerID, false);
                            if (!rawObservation.targetHeightSet)
                            {
                                gob.hf = p.height;
                                gob.contour = p.cont;
                            }
                            if (!rawObservation.targetPointCodeSet)
                            {
                                codeInterim = p.code;
                            }
                        }
                        drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, entity, true);
                    }
                }
            }

            // Coordinate Duplicate
            uint FoundPoint = 0;
            // The coordinate search runs when coordinate prompting applies to data loaded from the
            // source, or whenever duplicates are not allowed. Height is part of the match only
            // when height matching is enabled and the new height is valid.
            if ((duplicates.PromptCoord && duplicates.SourceIsFile) || !AllowDuplicates)
            {
                bool isvalid = drawArea.mcd.HeightValid(gob.hf);
                duplicates.SetNewCoordinateType(isvalid);
                if (duplicates.UseCoordHeight && isvalid)
                {
                    FoundPoint = drawArea.MCDMng.FindMCPoint(duplicates, (double)gob.ef, (double)gob.nf, (double)gob.hf);
                }
                else
                {
                    FoundPoint = drawArea.MCDMng.FindMCPoint(duplicates, (double)gob.ef, (double)gob.nf);
                }
            }
            // FoundPoint is the number of a stored point at the same position, or 0 when there is
            // none.
            if (FoundPoint != 0)
            {
                // GPS duplicates follow the user's coordinate choices. Ignore drops the point,
                // while Create stores it beside the existing one. Average, Merge and Overwrite
                // read the existing point and then delete its entity.
                if (rawObservation.ObservationType == JaltaRa.DataRecorder.ObservationType.GPS)
                {
                    if (duplicates.Nextstep != NewPointDuplicateOption.Continue || duplicates.PromptCoord)
                    {
                        // With prompting on and no choice applying to all, the call returns false
                        // so the coordinates prompt can be shown for this point number.
                        if (duplicates.Nextstep == NewPointDuplicateOption.Continue && duplicates.PromptCoord && 
                            !duplicates.DuplicateApplyToAllCoordinates)
                        {
                            duplicates.CurrentPointNo = rawObservation.ptno;
                            duplicates.Nextstep = NewPointDuplicateOption.CoordinatesPrompt;
                            return false;
                        }
                        else if (duplicates.Nextstep != NewPointDuplicateOption.Continue || duplicates.DuplicateApplyToAllCoordinates)
                        {
                            bool getdetail = false;
                            duplicates.Nextstep = NewPointDuplicateOption.Continue;
                            if (duplicates.DuplicateCoordIgnore)
                            {
                                good_point = false;
                            }
                            else if (!duplicates.DuplicateCoordCreate)
                            {
                                if (duplicates.DuplicateCoordAverage)
                                {
                                    getdetail = true;
                                }
                                else if (duplicates.DuplicateCoordMerge)
                                {
                                    getdetail = true;
                                }
                                else if (duplicates.DuplicateCoordOverwrite)
                                {
                                    getdetail = true;
                                }
                            }
                            if (getdetail)
                            {
                                Entity entity = drawArea.LayerMng.FindEntity(FoundPoint);
                                if (entity != null)
                                {
                                    if (duplicates.DuplicateCoordMerge || duplicates.DuplicateCoordAverage)
                                    {
                                        layerID = entity.LayerID;
                                        drawArea.LayerMng.SetCurrentLayer(layerID, false);
                                    }
                                }
                                MCfilept spoint = drawArea.mcd.GetFilePoint(FoundPoint);
                                if (spoint != null)
                                {
                                    // Merge takes over the existing point's number and, unless the
                                    // observation set them itself, its height, contour and code.
                                    if (duplicates.DuplicateCoordMerge)
                                    {
                                        rawObservation.ptno = FoundPoint;
                                        if (!rawObservation.targetHeightSet)
                                        {
                                            gob.hf = spoint.height;
                                            gob.contour = spoint.cont;
                                        }
                                        if (!rawObservation.targetPointCodeSet)
                                        {
                                            codeInterim = spoint.code;
                                        }
                                    }
                                    if (duplicates.DuplicateCoordAverage)
                                    {
                                        // Average uses the midpoint. For example, eastings 100.0
                                        // and 100.4 give 100.2. Heights are averaged only when
                                        // neither is the null height, otherwise the new height is
                                        // kept.
                                        gob.ef = (gob.ef + spoint.east) / 2;
                                        gob.nf = (gob.nf + spoint.north) / 2;
                                        if (!SurveyMaths.issamepoint((double)gob.hf, App.PgmSet.NULLHeightWorld) && !SurveyMaths.issamepoint((double)spoint.height, (double)App.PgmSet.NULLHeightWorld))
                                        {
                                            gob.hf = (gob.hf + spoint.height) / 2;
                                        }
                                    }
                                }
                                drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, entity, true);
                            }
                        }
                    }
                }
                else if (((int)drawArea.GetModifierKeys() == ControlModifierKey) || AllowDuplicates)
                {
                    drawArea.JobLogMng.WriteLine(PDN_Resources.GetString("mc.Error.PointExistsAlready.Stored") + FoundPoint.ToString());
                    Tool.DisplayStatusMessage(drawArea, "mc.Error.PointExistsAlready.Stored", FoundPoint.ToString());
                }
                else if (rawObservation.ObservationType == ObservationType.PointObservation ||
                         rawObservation.ObservationType == ObservationType.PointToPoint)
                {
                    // Plain and point-to-point observations that clash are rejected with a sound
                    // and a log entry. Other observation types fall through and are stored.
                    Platform.PlaySystemSound("sndError");
                    drawArea.JobLogMng.WriteLine(PDN_Resources.GetString("mc.Error.PointExistsAlready") + FoundPoint.ToString());
                    Tool.DisplayStatusMessage(drawArea, "mc.Error.PointExistsAlready", FoundPoint.ToString());
                    good_point = false;
                }
            }
            if (good_point)
            {
                // Points entered interactively are stored inside one locked undo step, committed
                // after the linework is drawn. Data loaded from a source is not wrapped here.
                if (!duplicates.SourceIsFile)
                {
                    UndoRedoManager.StartAndLock(drawArea.DrawingLock(), drawArea.NameMng.GetNameString("Store.DR.Point"));
                }

                string layerName = "";
                string linestyle = "";
                bool contour = false;
                bool lockbit = false;
                // Default passed as the colour argument of GetCreateLayer unless the code's
                // attributes give another value.
                int points = 15;
                // A sideshot with an empty or station-derived code takes the station code instead.
                if ((rawObservation.purpose == "sideshot") && (!string.IsNullOrEmpty(duplicates.StationCode)))
                {
                    if (string.IsNullOrEmpty(codeInterim) || MC_Constants.IsCodeFromStation(codeInterim))
                    {
                        codeInterim = duplicates.StationCode;
                    }
                }
                if (listCodesManager == null)
                {
                    listCodesManager = ListCodeSelectionManager.CreateListCodeSelectionManager(drawArea);
                }
                codeInterim = CStools.GetValidName(codeInterim);
                // A negative entryPos means the code is not in the code list, and the ref values
                // keep the defaults set above.
                int entryPos = listCodesManager.GetCodeAttributes(codeInterim, ref layerName, ref linestyle, ref contour, ref lockbit, ref points);
                // With codes mapped to layers, an unknown code gets a layer named after the
                // trimmed code, while a listed code also supplies its contour flag. Otherwise the
                // point goes to the source layer.
                if (duplicates.Nextstep != NewPointDuplicateOption.OverwritePointNoAll && duplicates.CodeToLayer)
                {
                    if (entryPos < 0)
                    {
                        layerName = CStools.TrimLayerName(codeInterim);
                    }
                    else
                    {
                        gob.contour = (contour ? 'Y' : 'N');
                    }
                    layerID = GetCreateLayer(drawArea.LayerMng, drawArea.MCDMng, layerName, lockbit, points, linestyle);
                    drawArea.LayerMng.SetCurrentLayer(layerName, false);
                }
                else
                {
                    drawArea.LayerMng.SetCurrentLayer(sourceLayerID, false);
                    layerName = drawArea.LayerMng.GetLayerName(drawArea.ActiveLayerID());
                }
                // A number still zero at this stage takes the program's next point number.
                // Otherwise that number is passed to SetFirstPointNumber.
                if (rawObservation.ptno == 0)
                {
                    rawObservation.ptno = App.PgmSet.NextPointNumber;
                }
                else
                {
                    App.PgmSet.SetFirstPointNumber(rawObservation.ptno);
                }

                // The stored code is the raw code when all of it is kept. In line/arc mode it is
                // the description plus the space or comment word, cut to codelength. Otherwise it
                // is the description alone.
                string codeToStore = codeInterim;
                if (duplicates.CodePreserveAll)
                {
                    codeToStore = codes;
                }
                else if (duplicates.CodeToLineArc)
                {
                    codeToStore = CodeReturn(codelength, codeInterim, sor, ud.comment);
                }
                // The call returns the number actually used for the new point, so it replaces ptno
                // for everything that follows.
                if (duplicates.SourceIsFile)
                {
                    rawObservation.ptno = FastAddNewWorldPoint(drawArea, drawArea.LayerMng, drawArea.MCDMng, (double)gob.ef, (double)gob.nf, (double)gob.hf, (gob.contour == 'Y'), 0, codeToStore, layerID, newstringline, false, (duplicates.TargetOfData == NewPointDataTarget.NewStringToCAD));
                }
                else
                {
                    rawObservation.ptno = AddNewWorldPoint(drawArea, drawArea.LayerMng, drawArea.MCDMng, (double)gob.ef, (double)gob.nf, (double)gob.hf, (gob.contour == 'Y'), 0, codeToStore, layerID, newstringline, true, (duplicates.TargetOfData == NewPointDataTarget.NewStringToCAD));
                }
                duplicates.NewPointCount++;
                if (rawObservation.lastpt == 0)
                {
                    rawObservation.lastpt = rawObservation.ptno;
                }
                // When no layer was chosen, layerID is 0 and the source layer is recorded instead.
                StorePointDetail((layerID==0?sourceLayerID:layerID), rawObservation.ptno);

                obs_code.laststr = gob.stringnum;
                Tools.StrCopy(ref obs_code.code, codeInterim);
                // Adds the code's symbol to the drawing the first time the code is seen. A
                // successful add counts towards the rebuild at the end.
                MajorRedrawRequired += AddSymbolLinestyle(drawArea.MCDMng, "Symbol", codeInterim);

                // store the last line/arc point
                if ((gob.stringnum > 0) && duplicates.CodeToLineArc)
                {
                    uint TFOpoints;
                    uint tfpoint = rawObservation.ptno;
                    uint fpoint = 0, fpoint2 = 0;
                    DrawLine dl = null;

                    TFOpoints = tfpoint;
                    // On return fpoint is the string's previous last point, fpoint2 the point
                    // before that, and TFOpoints the new point. For exactly "C", TFOpoints is the
                    // string's first point instead. On the first point of a string, fpoint is 0,
                    // so nothing is joined.
                    fpoint = GetCodeCommandPoints(ref TFOpoints, ref fpoint2, codeInterim, gob.stringnum, sc, layerName);
                    char codecommand = (string.IsNullOrEmpty(sc) || sc.Length <= 0) ? ' ' : sc[0];

                    switch (codecommand)
                    {
                        // Close: joins the previous point to the new one, then the first point of
                        // the string to the new one.
                        case 'C':
                            if (gob.stringnum > 0 && fpoint != 0 && tfpoint != 0)
                            {
                                MCfilept p1 = drawArea.mcd.GetFilePoint(fpoint);
                                MCfilept p2 = drawArea.mcd.GetFilePoint(tfpoint);
                                if (p1 != null && p2 != null)
                                {
                                    if (!duplicates.CodeToString)
                                    {
                                        dl = new DrawLine(drawArea);
                                        dl.SetPoint(Tool.LINE_FROM, fpoint, p1);
                                        dl.SetPoint(Tool.LINE_TO, tfpoint, p2);
                                        CreateNewUniqueLine(dl, fpoint, tfpoint);
                                    }
                                }
                                p1 = drawArea.mcd.GetFilePoint(TFOpoints);
                                p2 = drawArea.mcd.GetFilePoint(tfpoint);
                                if (p1 != null && p2 != null)
                                {
                                    if (!duplicates.CodeToString)
                                    {
                                        dl = new DrawLine(drawArea);
                                        dl.SetPoint(Tool.LINE_FROM, TFOpoints, p1);
                                        dl.SetPoint(Tool.LINE_TO, tfpoint, p2);
                                        CreateNewUniqueLine(dl, TFOpoints, tfpoint);
                                    }
                                }
                            }
                            break;
                        // Rectangle: joins the previous point to the new one and adds a fourth
                        // corner opposite the previous point.
                        case 'R':
                            if (gob.stringnum > 0 && fpoint != 0 && tfpoint != 0)
                            {
                                MCfilept p1 = drawArea.mcd.GetFilePoint(fpoint);
                                MCfilept p2 = drawArea.mcd.GetFilePoint(tfpoint);
                                if (p1 != null && p2 != null)
                                {
                                    if (!duplicates.CodeToString)
                                    {
                                        dl = new DrawLine(drawArea);
                                        dl.SetPoint(Tool.LINE_FROM, fpoint, p1);
                                        dl.SetPoint(Tool.LINE_TO, tfpoint, p2);
                                        CreateNewUniqueLine(dl, fpoint, tfpoint);
                                    }
                                }
                                MCfilept p3 = drawArea.mcd.GetFilePoint(fpoint2);
                                if (p3 != null)
                                {
                                    // figure out the rectangle 4th point
                                    gob.ef = p2.east + p3.east - p1.east;
                                    gob.nf = p2.north + p3.north - p1.north;
                                    gob.hf = App.PgmSet.NULLHeightWorld;
                                    uint newpt = AddNewWorldPoint(drawArea, drawArea.LayerMng, drawArea.MCDMng, (double)gob.ef, (double)gob.nf,
                                        (double)gob.hf, (gob.contour == 'Y'), 0,
                                        CodeReturn(codelength, codeInterim, sor, ud.comment), layerID, 0, true, true);
                                    StorePointDetail(0, newpt);
                                    // The new corner and then fpoint2 are appended to the string's
                                    // path, so the recorded outline returns to the start of the
                                    // rectangle.
                                    SetLastCodeCommandPoints(newpt, codeInterim, gob.stringnum);
                                    SetLastCodeCommandPoints(fpoint2, codeInterim, gob.stringnum);
                                    p2 = drawArea.mcd.GetFilePoint(newpt);
                                    p1 = drawArea.mcd.GetFilePoint(TFOpoints);
                                    if (p1 != null && p2 != null)
                                    {
                                        if (!duplicates.CodeToString)
                                        {
                                            dl = new DrawLine(drawArea);
                                            dl.SetPoint(Tool.LINE_FROM, newpt, p2);
                                            dl.SetPoint(Tool.LINE_TO, TFOpoints, p1);
                                            CreateNewUniqueLine(dl, newpt, TFOpoints);

                                            dl = new DrawLine(drawArea);
                                            dl.SetPoint(Tool.LINE_FROM, newpt, p2);
                                            dl.SetPoint(Tool.LINE_TO, fpoint2, p3);
                                            CreateNewUniqueLine(dl, newpt, fpoint2);
                                        }
                                    }
                                }
                            }
                            break;
                        // Arc: fits a circle through fpoint2, fpoint and the new point, replaces
                        // the straight line between the first two with an arc, and stores the
                        // centre as a new point with null height that is never contoured.
                        case 'A':
                            double[] br = new double[3];
                            double[] bd = new double[3];
                            double xo = 0, yo = 0, bo = 0;
                            double br2 = 0, bd2 = 0, br1 = 0, bd1 = 0, br3 = 0, bd3 = 0;
                            MCfilept f1 = drawArea.mcd.GetFilePoint(fpoint2);
                            MCfilept f2 = drawArea.mcd.GetFilePoint(fpoint);
                            MCfilept f3 = drawArea.mcd.GetFilePoint(tfpoint);
                            if (f1 != null && f2 != null && f3 != null)
                            {
                                if (!duplicates.CodeToString)
                                {
                                    // The earlier straight segment may have been stored in either
                                    // direction, so both orders are searched before it is deleted.
                                    Entity prepoint = drawArea.LayerMng.FindEntity(fpoint2, fpoint, typeof(DrawLine));
                                    if (prepoint == null)
                                    {
                                        prepoint = drawArea.LayerMng.FindEntity(fpoint, fpoint2, typeof(DrawLine));
                                    }
                                    drawArea.MCDMng.DeleteEntity(drawArea.LayerMng, prepoint);
                                }

                                SurveyMaths.centre(f1.east, f1.north, f2.east, f2.north, f3.east, f3.north, ref xo, ref yo, ref bo);
                                br[0] = f1.east; bd[0] = f1.north;
                                br[1] = f2.east; bd[1] = f2.north;
                                br[2] = f3.east; bd[2] = f3.north;
                                gob.ef = xo; gob.nf = yo; gob.hf = App.PgmSet.NULLHeightWorld;
                                uint newpt = AddNewWorldPoint(drawArea, drawArea.LayerMng, drawArea.MCDMng, (double)gob.ef, (double)gob.nf,
                                    (double)gob.hf, false, 0, CodeReturn(codelength, codeInterim, sor, ud.comment), layerID, 0, true, true);
                                StorePointDetail(0, newpt);

                                string arcType = "A";
                                SurveyMaths.polar(br[0] - xo, bd[0] - yo, ref br2, ref bd2);
                                SurveyMaths.polar(br[1] - xo, bd[1] - yo, ref br1, ref bd1);
                                SurveyMaths.polar(br[2] - xo, bd[2] - yo, ref br3, ref bd3);
                                // Bearings from the centre to the three points are compared. An
                                // included angle of 0 marks the arc as type "C" and draws it in
                                // the opposite direction, from the new point back to fpoint2.
                                if (SurveyMaths.included_angle(br2, br3, br1) == 0)
                                {
                                    arcType = "C";
                                }
                                if (!duplicates.CodeToString)
                                {
                                    MCfilept f4 = drawArea.mcd.GetFilePoint(newpt);
                                    Draw2PointArc dp2a = null;
                                    if (arcType == "C")
                                    {
                                        dp2a = new Draw2PointArc(drawArea, f3.east, f3.north, f1.east, f1.north, f4.east, f4.north);
                                        dp2a.SetPointNo(0, tfpoint);
                                        dp2a.SetPointNo(1, newpt);
                                        dp2a.SetPointNo(2, fpoint2);
                                    }
                                    else
                                    {
                                        dp2a = new Draw2PointArc(drawArea, f1.east, f1.north, f3.east, f3.north, f4.east, f4.north);
                                        dp2a.SetPointNo(0, fpoint2);
                                        dp2a.SetPointNo(1, newpt);
                                        dp2a.SetPointNo(2, tfpoint);
                                    }
                                    dp2a.Invalidate();
                                    dp2a.AddObjectToDrawingAndMC();
                                }
                                // The path is stepped back twice, then the end point and the
                                // centre, tagged with the arc type, are appended, so the path
                                // records the arc as end point plus centre.
                                RemoveLastCodeCommandPoints(codeInterim, gob.stringnum);
                                RemoveLastCodeCommandPoints(codeInterim, gob.stringnum);
                                SetLastCodeCommandPoints(tfpoint, codeInterim, gob.stringnum);
                                SetLastCodeCommandPoints(newpt, codeInterim, gob.stringnum, arcType);
                            }
                            break;
                        default:
                            // Default: a plain line from the previous point to the new one,
                            // skipped on the first point of a string and when both numbers are the
                            // same.
                            if ((gob.stringnum > 0) && fpoint != 0 && fpoint != TFOpoints && !duplicates.CodeToString)
                            {
                                MCfilept p1 = drawArea.mcd.GetFilePoint(fpoint);
                                MCfilept p2 = drawArea.mcd.GetFilePoint(TFOpoints);
                                if (p1 != null && p2 != null)
                                {
                                    dl = new DrawLine(drawArea);
                                    dl.SetPoint(Tool.LINE_FROM, fpoint, p1);
                                    dl.SetPoint(Tool.LINE_TO, TFOpoints, p2);
                                    CreateNewUniqueLine(dl, fpoint, TFOpoints);
                                }
                            }
                            break;
                    }
                }
                if (!duplicates.SourceIsFile)
                {
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }
            }
            // A rebuild is posted only for interactive input when a symbol or linestyle was
            // actually added during this call.
            if (!duplicates.SourceIsFile && MajorRedrawRequired > 0)
            {
                drawArea.PostCommandRebuild();
            }
            return continueflag;
        }

        /// <summary>
        /// Creates a simple layer. The linestyle is assigned only when this call is the first to
        /// request it and the add succeeds, so a new layer with a linestyle already requested
        /// earlier keeps the default.
        /// </summary>
        private long CreateLayer(LayerManager LayerMng, MCDManager MCDMng, string layername, bool brk, int colour, string linetype)
        {
            long layerID = MCDMng.CreateNewLayerMCDAndDisplayList(LayerMng, LayerTypes.simple, layername, false, brk, colour, true);
            if (AddSymbolLinestyle(MCDMng, "Linestyle", linetype) == 1)
            {
                MajorRedrawRequired++;
                int lineindex = MCDMng.GetSymbolIndex(MC_Constants.SymbolType.Linestyle, linetype);
                if (lineindex > -1)
                {
                    MCDMng.UpdateLayerSymbol(LayerMng, layerID, lineindex);
                }
            }
            return layerID;
        }

        /// <summary>
        /// Looks the name up among the data layers first, then among the display layers, and
        /// creates a layer only when both lookups fail. The creation joins an undo command that is
        /// already running, or else runs in its own.
        /// </summary>
        public long GetCreateLayer( LayerManager LayerMng, MCDManager MCDMng, string layername, bool brk, int colour, string linetype)
        {
            MClayer m = MCDMng.GetMCLayerByName(layername);
            if ( m != null)
            {
                return m.ID;
            }
            long layerID = LayerMng.GetLayerID(layername);
            if (layerID < 0)
            {
                if (UndoRedoManager.IsCommandActive)
                {
                    layerID = CreateLayer(LayerMng, MCDMng, layername, brk, colour, linetype);
                }
                else
                {
                    using (UndoRedoManager.Start("Create.Point.Layer"))
                    {
                        layerID = CreateLayer(LayerMng, MCDMng, layername, brk, colour, linetype);
                        UndoRedoManager.Commit();
                    }
                }
            }
            return layerID;
        }

        /// <summary>
        /// Returns 1 only when the name is requested for the first time and the drawing accepts the
        /// symbol. The name is remembered before the add, so a failed add is never retried. Empty
        /// names and any func other than "Symbol" or "Linestyle" return 0.
        /// </summary>
        private int AddSymbolLinestyle(MCDManager MCDMng, string func, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }
            if (string.IsNullOrEmpty(func))
            {
                return 0;
            }
            int returnvalue = 0;
            switch (func)
            {
                case "Symbol":
                    if (codesUsed == null)
                    {
                        codesUsed = new Dictionary<string, bool>();
                    }
                    if (!codesUsed.ContainsKey(name))
                    {
                        codesUsed.Add(name, true);
                        if (MCDMng.Add_Symbol_To_Drawing(func, name))
                        {
                            returnvalue = 1;
                        }
                    }
                    break;
                case "Linestyle":
                    if (linestylesUsed == null)
                    {
                        linestylesUsed = new Dictionary<string, bool>();
                    }
                    if (!linestylesUsed.ContainsKey(name))
                    {
                        linestylesUsed.Add(name, true);
                        if (MCDMng.Add_Symbol_To_Drawing(func, name))
                        {
                            returnvalue = 1;
                        }
                    }
                    break;
            }
            return returnvalue;
        }

        /// <summary>
        /// Called after CreateNewPoint has stopped. Returns false with cancel untouched when no
        /// prompt is pending, false with cancel set when the user closes the form without an
        /// answer, and true when an answer was loaded and the observation should be run again.
        /// </summary>
        public bool DuplicatePointProcess(DrawAreaControl drawArea, JaltaRa.DataRecorder.InstrumentSetup instrumentSetup, JaltaRa.DataRecorder.Observation obs, PointDuplicates pointDuplicateData, ref bool cancel)
        {
            pointDuplicateData.StepForward("AfterNewPoint");
            if (pointDuplicateData.Nextstep == NewPointDuplicateOption.Continue)
            {
                return false;
            }

            uint oldpointnumber = 0;
            string tc = "";
            // The form type and the existing point to highlight depend on which prompt
            // CreateNewPoint set.
            if (pointDuplicateData.Nextstep == NewPointDuplicateOption.PointNoPrompt)
            {
                tc = "PointNumber";
                oldpointnumber = pointDuplicateData.CurrentPointNo;
            }
            else if (pointDuplicateData.Nextstep == NewPointDuplicateOption.CoordinatesPrompt)
            {
                tc = "PointCoordinates";
                oldpointnumber = pointDuplicateData.CurrentDuplicateCoordPointNo;
            }
            // Moves the start of numbering to the next point number the data reports as available
            // before the form opens.
            uint PointStartTemp = drawArea.mcd.SetNextAvailablePointNo( pointDuplicateData.PointStart);
            pointDuplicateData.PointStart = PointStartTemp;

            drawArea.CommandZoomScale(new ZoomAttributes(1.0f, oldpointnumber, true));
            drawArea.LayerMng.SelectObject(oldpointnumber);
            drawArea.ReDrawAll();

            drawArea.SetPostBackData(pointDuplicateData.GetFormData(tc));
            ToolDuplicatePoint duptool = new ToolDuplicatePoint(App, tc, 83);
            drawArea.ToolMng.StartToolEx(duptool, drawArea);

            // Posted-back data means the form was answered. An empty post-back is treated as a
            // cancel.
            if (drawArea.PostBackMng.Count() > 0)  // then we got a valid response
            {
                pointDuplicateData.LoadFromTool(tc, drawArea.GetPostBackData());
                if (tc == "PointNumber")
                {
                    // After a number prompt, the observation is given its replacement number here,
                    // so the retry finds it already set.
                    obs.ptno = pointDuplicateData.GetNextPointNoDuplicate(obs.ptno, drawArea.mcd.GetNextAvailablePointNo());
                }
            }
            else  // user cancelled
            {
                cancel = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Records each point number and layer ID at most once. Zero values are ignored, and
        /// nothing is kept unless StorePointDetails is set.
        /// </summary>
        public void StorePointDetail(long layerId, uint pointNo)
        {
            if (!StorePointDetails)
            {
                return;
            }
            if (pointNo != 0 && !PointsUsed.ContainsKey(pointNo))
            {
                PointsUsed.Add(pointNo, true);
            }
            if (layerId != 0 && !LayersUsed.ContainsKey(layerId))
            {
                LayersUsed.Add(layerId, true);
            }
        }

        /// <summary>
        /// Builds one string from the path of each code and string number. Consecutive entries with
        /// the same string number produce only one string. This method always returns false.
        /// </summary>
        public bool CreateStrings(DrawAreaControl drawArea, PointDuplicates duplicates)
        {
            bool returnValue = false;

            if (codestringList == null || codestringList.Count == 0)
            {
                return returnValue;
            }

            int i = 0;
            int j = 0;
            PointCode code = null;
            PointCodeString codestr = null;
            code = codestringList[i];
            uint closePoint = 0;
            while (code != null)
            {
                int lstr = -1;
                for (j = 0; j < code.str.Count; j++)
                {
                    codestr = code.str[j];

                    closePoint = codestr.tpptno;
                    if (lstr != codestr.strno)
                    {
                        if (codestr.PathData != null)
                        {
                            CreateString(drawArea, duplicates, codestr.PathData, closePoint);
                        }
                        lstr = codestr.strno;
                    }
                }
                // The walk stops after the last code in the list.
                if (++i > (codestringList.Count - 1))
                {
                    break;
                }
                code = codestringList[i];
            }
            return returnValue;
        }

        /// <summary>
        /// Each string gets a polyline layer named after its path's layer. The line ID returned
        /// from creating the string is then written into that layer's attributes.
        /// </summary>
        private void CreateString(DrawAreaControl drawArea, PointDuplicates duplicates, JaltaRa.DrawPathBase pathData, uint closePoint)
        {
            double easting = 0.0, northing = 0.0;
            bool contour = false;
            Layer Layerbase = drawArea.TheLayers.CreateNewLayerTypePolyline(pathData.LayerName);
            string lineID = drawArea.LayerMng.CreateNewString(drawArea, Layerbase, pathData, contour, ref northing, ref easting);
            Layerbase.SetAttributes(pathData.StringName, pathData.StringType, pathData.LayerName, lineID);
        }

        /// <summary>
        /// Returns true once a selection layer has been created. That needs at least one recorded
        /// layer and the results-selection option. Points are added to the selection only when any
        /// were recorded.
        /// </summary>
        public bool CreatePointSelection(DrawAreaControl drawArea, PointDuplicates duplicates)
        {
            bool returnValue = false;

            if (LayersUsed.Count > 0 && duplicates.ResultsPointSelection)
            {
                string[] pointRanges = null;
                string pointSelection = "";
                ArrayList validPoints = new ArrayList();
                bool havePointSelection = false;
                if (PointsUsed.Count > 0)
                {
                    havePointSelection = true;
                    // The recorded numbers are turned into range strings, then into a selection
                    // string, then into the array of valid points given to the layer.
                    pointRanges = Utility.GetPointNumberRangeStrings(PointsUsed.Keys.GetEnumerator());
                    pointSelection = Utility.GetPointSelectionString(App.PgmSet, null, pointRanges);
                    Utility.UpdatePointSelectionPointsArray(App.PgmSet, pointSelection, validPoints);
                }

                string pointSelectionName = drawArea.LayerMng.GetNextPointSelectionName(duplicates.ResultsPointSelectionName);
                // The layer name comes from the next free selection name based on the configured
                // one.
                long layerID = drawArea.CreateNewLayerMCDAndDisplayList(LayerTypes.systemLayer, MC_Convert.FullLayerRangeName(pointSelectionName), havePointSelection, false, 15, false);
                LayerTypeSystem L = (LayerTypeSystem)drawArea.LayerMng.GetSystemLayer(layerID);
                if (L != null)
                {
                    L.AddPointSelectionLayers(Utility.GetSortedArrayList(LayersUsed.GetKeyList().GetEnumerator()));
                    if (havePointSelection)
                    {
                        L.AddPointSelectionPoints(validPoints);
                    }
                }
                returnValue = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Returns 'N' or 'Y' for a parsed contour value of 0 or 1, and '\0' for any other value.
        /// </summary>
        private char codeSplit(Utility_Data ud, char fromwhere, string entrycode, ref string c, ref string sc, ref string so, ref string sdi, ref int stringnum)
        {
            // after codeparse the description has been allocated, the string number found
            // and the command words are stored in sc (command), so(other command) and sdi (third word)
            // the 'c' return refers to contour or not.
            int contourReturn = 0;
            char contourReturnValue = '\0';
            c = entrycode.Trim().ToUpper();
            // The parsed description replaces c, so the caller receives the description and not
            // the full code.
            codeparse(ud, 1, ref c, ref stringnum, ref contourReturn, ref sc, ref so, ref sdi);
            if (contourReturn == 0)
            {
                contourReturnValue = 'N';
            }
            else if (contourReturn == 1)
            {
                contourReturnValue = 'Y';
            }
            return contourReturnValue;
        }

        /// <summary>
        /// Splits a code into the description, the command word (sout1), the space/comment word
        /// (sout2) and the diffpt word (sout3). The string number and contour flag come from
        /// controldesc when the description carries digits. An empty code is parsed as "BASE", and
        /// an empty description comes back as the no-code constant.
        /// </summary>
        private void codeparse(Utility_Data ud, ushort func, ref string codeReturn, ref int stringNumReturn, ref int contourReturn, ref string sout1, ref string sout2, ref string sout3)
        {
            int str = 0, cnt = 0;
            int termc;
            char term = 'a'; /* last character read */
            string r = "";
            char[] fcd = new Char[256];
            string tc = "";
            int nofcd = 0;

            if (!string.IsNullOrEmpty(codeReturn))
            {
                tc = codeReturn.Trim();
            }
            if (string.IsNullOrEmpty(tc))
            {
                tc = "BASE";
            }
            // remove all the strange spaces etc;
            int cit = 0;
            // One flag per separator class: space/comment, command and diffpt. Only the first
            // character of each class is kept and every later one is dropped, so "A B C" with
            // spaces becomes "A BC". Each class therefore starts at most one word.
            bool[] endOfWord = { false, false, false };
            foreach (char c in tc)
            {
                if (c == ud.comment || c == ' ')
                {
                    if (endOfWord[0])
                    {
                        continue;
                    }
                    else
                    {
                        endOfWord[0] = true;
                    }
                }
                else if (c == ud.command)
                {
                    if (endOfWord[1])
                    {
                        continue;
                    }
                    else
                    {
                        endOfWord[1] = true;
                    }
                }
                else if (c == ud.diffpt)
                {
                    if (endOfWord[2])
                    {
                        continue;
                    }
                    else
                    {
                        endOfWord[2] = true;
                    }
                }
                // Only the first 256 characters fit in the buffer; the rest are skipped.
                if (cit < fcd.Length)
                {
                    fcd[cit] = c;
                }
                cit++;
            }
            nofcd = Tools.StrLen(fcd);
            Tools.StringFromArray(ref tc, fcd, nofcd);

            // str starts as the field width, so when controldesc is not called the contour result
            // equals ud.length.
            str = ud.length;
            termc = 0;
            Tools.StrCopy(ref sout1, "");
            Tools.StrCopy(ref sout2, "");
            Tools.StrCopy(ref sout3, "");

            do
            {
                int sp = 0;
                StringBuilder sb = new StringBuilder();
                // Reads one word up to the next separator, newline or the end of the buffer.
                while (fcd[sp] != ud.command && fcd[sp] != ud.comment
                    && fcd[sp] != ud.diffpt && fcd[sp] != ' ' && fcd[sp] != '\n'
                    && fcd[sp] != 0)
                {
                    sb.Append(fcd[sp]);
                    sp++;
                    termc++;
                }
                if (sb.Length > 0)
                {
                    // term holds the separator that came before the word, which decides where the
                    // word goes. 'a' marks the first word, the description.
                    if (term == 'a') // first word, the description
                    {
                        // Digits are split off only when the description has them on the side set
                        // by the prefix/suffix mode and not on both ends. With prefix mode,
                        // "12WALL" is split but "12WALL3" is not.
                        if ((ud.StringIsPrefixed && Char.IsDigit(sb[0]) && !Char.IsDigit(sb[sb.Length - 1])) ||
                            (ud.StringIsSuffixed && Char.IsDigit(sb[sb.Length - 1]) && !Char.IsDigit(sb[0])))
                        {
                            char[] ca = new char[sb.Length];
                            Tools.StringToArray(ref ca, sb.ToString(), sb.Length);
                            controldesc(ud, ref ca, ref cnt, ref str);
                            Tools.StringFromArray(ref r, ca, Tools.StrLen(ca));
                        }
                        else
                        {
                            r = sb.ToString();
                        }
                    }
                    else if (term == ud.command)
                    {
                        Tools.StrNCopy(ref sout1, sb.ToString(), Tools.StrLen(sb.ToString()));
                    }
                    else if (term == ud.comment || term == ' ')
                    {
                        Tools.StrNCopy(ref sout2, sb.ToString(), Tools.StrLen(sb.ToString()));
                    }
                    else if (term == ud.diffpt)
                    {
                        Tools.StrNCopy(ref sout3, sb.ToString(), Tools.StrLen(sb.ToString()));
                    }
                }
                // termc counts the characters used so far, and the ++ also skips the separator.
                // The buffer is then refilled from the rest of the cleaned string so the next word
                // starts at index 0.
                term = fcd[sp];
                if (termc < nofcd)
                {
                    string ncd = tc.Substring(++termc);
                    Tools.StringToArray(ref fcd, ncd, ncd.Length);
                }
            } while (term != 0 && term != '\n');
            stringNumReturn = cnt;
            contourReturn = str;
            if (string.IsNullOrEmpty(r))
            {
                codeReturn = MC_Constants.DataRecorderNoCode;
            }
            else
            {
                codeReturn = r;
            }
        }

        /// <summary>
        /// d is the description, which is shortened in place. s receives the string number. c comes
        /// in as the field width and leaves as the contour flag: the digit that follows the number
        /// when there is one, otherwise 2. If the width is 0 or less, nothing changes.
        /// </summary>
        private void controldesc(Utility_Data ud, ref char[] d, ref int s, ref int c)
        {
            try
            {
                if (ud.length <= 0)
                {
                    return;
                }

                int j = 0;
                int i = c;
                int k = 0;
                // f is the index where a suffix of width i plus one contour digit would start.
                int f = Tools.StrLen(d) - 1 - i;
                int l = Tools.StrLen(d);
                char[] e = new char[256];
                Tools.MemSet(ref e, e.Length, 0);

                switch (ud.prefix)
                {
                    case 'S':
                    case 's':
                        // Suffix with a width of 2: "WALL121" has digits at f=4 and at the end, so
                        // the contour flag is 1, the string number is 12 and the description is
                        // cut at index 4 to "WALL".
                        if (f >= 0 && Char.IsDigit(d[Tools.StrLen(d) - 1]))
                        {
                            if (Char.IsDigit(d[f]))
                            {
                                c = d[Tools.StrLen(d) - 1] - 48;
                                for (k = 0; k < i; k++)
                                {
                                    e[k] = d[Tools.StrLen(d) - 1 - i + k];
                                }
                                s = Tools.MCatoi(e);
                                d[Tools.StrLen(d) - 1 - i] = '\0';
                            }
                            else
                            {
                                // No contour digit: "WALL12" gives string number 12 from the last
                                // two characters, contour 2, and the digits are blanked so "WALL"
                                // remains.
                                c = 2;
                                j = 0;
                                for (k = 0; k < i; k++)
                                {
                                    if (Char.IsDigit(d[Tools.StrLen(d) - i + k]))
                                    {
                                        e[j] = d[Tools.StrLen(d) - i + k];
                                        j++;
                                    }
                                }
                                s = Tools.MCatoi(e);
                                for (k = 0; k < i; k++)
                                {
                                    if (Char.IsDigit(d[Tools.StrLen(d) - i + k]))
                                    {
                                        d[Tools.StrLen(d) - i + k] = '\0';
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
                        if (f >= 0 && Char.IsDigit(d[0]))
                        {
                            // A digit just after the numeric field is the contour flag. The string
                            // number comes from the digits in the first i characters.
                            if (Char.IsDigit(d[i]))
                            {
                                j = 0;
                                c = d[i] - 48;
                                for (k = 0; k < i; k++)
                                {
                                    if (Char.IsDigit(d[k]))
                                    {
                                        e[j] = d[k];
                                        j++;
                                    }
                                }
                                s = Tools.MCatoi(e);
                                bool gotNum = false;
                                StringBuilder sb = new StringBuilder();
                                // Copies from the first non-digit onward, dropping only the
                                // leading run of digits. With a width of 2, "121WALL" gives string
                                // 12, contour flag 1 and description "WALL".
                                for (k = 0; k < l; k++)
                                {
                                    if (!Char.IsDigit(d[k]))
                                    {
                                        gotNum = true;
                                    }
                                    if (gotNum)
                                    {
                                        sb.Append(d[k]);
                                    }
                                }
                                Tools.StringToArray(ref d, sb.ToString(), sb.Length);
                            }
                            else
                            {
                                // Prefix with no contour digit: "12WALL" gives string number 12,
                                // contour 2 and description "WALL".
                                c = 2;
                                j = 0;
                                for (k = 0; k < i; k++)
                                {
                                    if (Char.IsDigit(d[k]))
                                    {
                                        e[j] = d[k];
                                        j++;
                                    }
                                }
                                s = Tools.MCatoi(e);
                                bool foundNum = false;
                                StringBuilder sb = new StringBuilder();
                                for (k = 0; k < l; k++)
                                {
                                    if (!Char.IsDigit(d[k]))
                                    {
                                        foundNum = true;
                                    }
                                    if (foundNum)
                                    {
                                        sb.Append(d[k]);
                                    }
                                }
                                Tools.StringToArray(ref d, sb.ToString(), sb.Length);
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
            catch (Exception e)
            {
                // Errors show a message and leave s, c and d as they stood when the error
                // happened.
                MessageBox.Show(e.Message, "PointEditor.controldesc Error");
            }
        }

        /// <summary>
        /// Passing point 0 makes SetLastCodeCommandPoints step the path back instead of adding to
        /// it.
        /// </summary>
        private void RemoveLastCodeCommandPoints(string cd, int str)
        {
            SetLastCodeCommandPoints(0, cd, str);
        }

        private void SetLastCodeCommandPoints(uint pt, string cd, int str)
        {
            SetLastCodeCommandPoints(pt, cd, str, null);
        }

        /// <summary>
        /// Finds the first entry for this code and string number and adds the point to its path, as
        /// an arc centre when arcType is given. If no entry exists, nothing happens.
        /// </summary>
        private void SetLastCodeCommandPoints(uint pt, string cd, int str, string arcType)
        {
            PointCode code = null;
            PointCodeString codestr = null;

            if (codestringList != null)
            {
                int i = 0;

                if (codestringList.Count > 0)
                {
                    code = codestringList[i];
                }
                while (code != null)
                {
                    if (code.cd == cd)
                    {
                        for (int j = 0; j < code.str.Count; j++)
                        {
                            codestr = code.str[j];
                            if (codestr != null && codestr.strno == str)
                            {
                                if (pt == 0)
                                {
                                    codestr.PathData.GoBack();
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(arcType))
                                    {
                                        codestr.PathData.AddPoint(pt);
                                    }
                                    else
                                    {
                                        codestr.PathData.AddArcCentrePoint(pt, arcType);
                                    }
                                }
                                break;
                            }
                        }
                        break;
                    }
                    else
                    {
                        if (++i > (codestringList.Count - 1))
                        {
                            break;
                        }
                        code = codestringList[i];
                    }
                }
            }
        }

        /// <summary>
        /// Records topt as the newest point of string str under code cd and returns the string's
        /// previous last point, or 0 for a new string. On return, tppt holds the point before that.
        /// For "C", topt is changed to the string's first point, which is also added to the path to
        /// close it. Passing zeros with str -1 clears every string instead.
        /// </summary>
        private uint GetCodeCommandPoints(ref uint topt, ref uint tppt, string cd, int str, string sc, string layerName)
        {
            int i;
            PointCode code = null;
            PointCodeString codestr = null;
            uint tmp;

            if (codestringList == null)
            {
                codestringList = new UndoRedoList<PointCode>();
            }

            if (topt == 0 && tppt == 0 && str == -1)
            {
                codestringList.Clear();
            }
            else
            {
                tppt = 0;
                i = 0;
                if (codestringList.Count > 0)
                {
                    code = codestringList[i];
                }
                while (code != null)
                {
                    if (code.cd == cd)
                    {
                        for (i = 0; i < code.str.Count; i++)
                        {
                            codestr = code.str[i];
                            if (codestr != null && codestr.strno == str)
                            {
                                // found string, last point stored
                                tppt = codestr.tpptno;
                                // The ring moves along one step: the old last point becomes the
                                // previous point, and the new point becomes the last.
                                tmp = codestr.tpptno = codestr.ptno;
                                codestr.ptno = topt;
                                codestr.PathData.AddPoint(topt);
                                if (sc == "C")
                                {
                                    topt = codestr.fptno; /* store the world first command point */
                                    codestr.PathData.AddPoint(topt);
                                }
                                return tmp;
                            }
                        }
                        // The code exists but this string number does not, so a new string starts
                        // with the point as both its first and last point.
                        codestr = new PointCodeString();
                        code.str.Add(codestr);
                        codestr.PathData = new DrawPath(topt, layerName, cd);
                        codestr.strno = str;
                        codestr.fptno = codestr.ptno = topt;
                        codestr.tpptno = 0;
                        if (sc == "C")
                        {
                            topt = codestr.fptno; /* store the world first command point */
                            codestr.PathData.AddPoint(topt);
                        }
                        if (sc == "R")
                        {
                            tppt = codestr.tpptno;
                            codestr.PathData.AddPoint(tppt);
                        }
                        return 0;
                    }
                    else
                    {
                        if (++i > (codestringList.Count - 1))
                        {
                            break;
                        }
                        code = codestringList[i];
                    }
                }

                // The first time a code is seen, it gets its own entry whose only string starts at
                // this point.
                code = new PointCode();
                codestringList.Add(code);
                codestr = new PointCodeString();
                code.str.Add(codestr);
                codestr.PathData = new DrawPathBase(topt, layerName, cd);
                code.cd = cd;
                codestr.strno = str;
                codestr.fptno = codestr.ptno = topt;
                codestr.tpptno = 0;
                if (sc == "C")
                {
                    topt = codestr.fptno; /* store the world first command point */
                    codestr.PathData.AddPoint(topt);
                }
                if (sc == "R")
                {
                    tppt = codestr.tpptno;
                    codestr.PathData.AddPoint(tppt);
                }
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Joins the code and comment with a space and cuts the result to size when size is
        /// positive. With size 8, "WALL" and "EDGE" give "WALL EDG".
        /// </summary>
        private string CodeReturn(int size, string code, string comment, char commentchar)
        {
            string returnValue = code;
            if (!string.IsNullOrEmpty(comment))
            {
                returnValue = code + " " + comment;
            }
            if (size > 0 && returnValue.Length > size)
            {
                return returnValue.Substring(0, size);
            }
            return returnValue;
        }

        /// <summary>
        /// Reads H, T and R distances from the diffpt word into dph, dpt and dpr. The values are
        /// matched to the letters by position, so the nth letter takes the nth number whichever
        /// side of it the number sits. "H0.5T2" and "0.5H2T" both give H=0.5 and T=2.
        /// </summary>
        private void diffptparse(DrawAreaControl drawArea, string sdi, ref double dph, ref double dpt, ref double dpr)
        {
            char[] sep = new char[] { 'H', 'T', 'R' };
            double[] scales = null;
            int i = 0;
            double doub;
            if (!string.IsNullOrEmpty(sdi))
            {
                string[] words = sdi.Split(sep);
                if (words.Length > 0)
                {
                    scales = new double[words.Length];
                    i = 0;
                    foreach (string s in words)
                    {
                        // A piece that cannot be read as a distance counts as 0, and empty pieces
                        // take no slot.
                        doub = 0.0;
                        if (!string.IsNullOrEmpty(s.Trim()))
                        {
                            try
                            {
                                doub = App.PgmSet.DistanceValue(s.Trim());
                            }
                            catch
                            {
                                doub = 0.0;
                            }
                            scales[i] = doub;
                            i++;
                        }
                    }
                    i = 0;

                    char c;
                    // The array has one slot per piece, so a letter with no number of its own
                    // takes a later value or 0. For example, "HT2" gives H=2 and T=0.
                    for (int j = 0; j < sdi.Length; j++)
                    {
                        c = sdi[j];
                        if (sep[0] == c)
                        {
                            dph = scales[i];
                            i++;
                        }
                        else if (sep[1] == c)
                        {
                            dpt = scales[i];
                            i++;
                        }
                        else if (sep[2] == c)
                        {
                            dpr = scales[i];
                            i++;
                        }
                    }
                }
            }
        }
    }
}
