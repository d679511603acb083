/*
 * Turns a LandXML document into the program's MCD drawing data. OpenLandXML or OpenLandXMLString
 * rewrites a 1.0 or 1.1 namespace to 1.2, deserializes the text into lxData and takes its unit
 * manager, which every later coordinate, distance and angle conversion reads; SetMcd supplies the
 * target MCD and resets the collected coordinates. The Get methods then walk lxData.Items: outside
 * paste mode CgPoints and surface points go through storeCgPoint into mcd.MCpointlist, surveys
 * become instrument setups, and parcels, alignments and plan features become polylines whose line
 * and arc ends also go through storeCgPoint. PointRefList, shared by all of them, maps each
 * LandXML name or reference to the point number it received, so later references resolve to the
 * same point. Monuments change point codes only if GetLxMonuments ran before the points were
 * stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.IO;
using CommonSettings;
using JaltaRa;
using File_MCD.ASCII;
using File_MCD.LX;

namespace File_MCD.LX
{
	/// <summary>
	/// Methods for converting LandXML data into MCD data
	/// </summary>
	
    [ComVisible(false)]
	public class LandXMLManager : IDisposable
	{
        /// <summary>
        /// pgmset does every conversion from LandXML units and supplies field settings, the null
        /// height and temporary file names.
        /// </summary>
        CurrentSettings pgmset;
        MCD mcd;
        LandXML lxData;
        /// <summary>
        /// Set only by the Open methods from the loaded document, so coordinate, distance and angle
        /// reading needs one of them to have run first.
        /// </summary>
        UnitManager unitManager;

        /// <summary>
        /// Maps a LandXML pntRef or name to the MCD point number it was stored under. storeCgPoint
        /// adds an entry only when the point was written with coordinates and only if the key is
        /// new, so the first stored point for a key keeps it; reference-only points and geometry
        /// ends look their numbers up here.
        /// </summary>
        Dictionary<string, uint> PointRefList;
        /// <summary>
        /// Monuments keyed by pntRef, filled by GetLxMonuments; a later monument with the same
        /// pntRef replaces the earlier one. storeCgPoint reads it to override a point's code.
        /// </summary>
        Dictionary<string, Monument> MonumentList;
        /// <summary>
        /// CgPoints keyed by their untrimmed name, filled by the three-argument storeCgPoint unless
        /// PasteTrackerOnly is set; a later point with the same name replaces the earlier one.
        /// </summary>
        Dictionary<string, CgPoint> CgPointList;

        /// <summary>
        /// 2D coordinates of the points read, in read order. It is null until SetMcd or
        /// ClearVectors runs, and storeCgPoint adds to it only when it is not null; in paste mode
        /// it is the list handed back to the caller.
        /// </summary>
        ArrayList PointDs;
        /// <summary>
        /// Shift added to converted coordinates by GetLXCgPointCoords while ApplyVector is true;
        /// SetVector sets the flag and no method here clears it, so the shift stays on for every
        /// later read by this instance.
        /// </summary>
        PointD VectorToApply;
        bool ApplyVector;
        PointD ScaleToApply;

        /// <summary>
        /// When true, storeCgPoint only records coordinates: it neither fills CgPointList nor
        /// writes to the MCD. GetLxCgPointsForPaste sets it and nothing here resets it.
        /// </summary>
        public bool PasteTrackerOnly;
        /// <summary>
        /// When true, storeCgPoint skips deriving the code from a control point's oID or from the
        /// point name.
        /// </summary>
        public bool PasteOnly;

		/// <summary>
		/// Section switches, all true on construction; SetProcessingParameters rewrites them
		/// together.
		/// </summary>
		public bool ProcessPoints = true;

        public bool ProcessSurveys = true;

        public bool ProcessPlanFeatures = true;

        public bool ProcessParcels = true;

        public bool ProcessAlignments = true;

        public bool ProcessSurfaces = true;

        /// <summary>
        /// Maps a new point number to the number it stands for, as given to StoreNewPointKey;
        /// SetNewPointKeys and GetNewPointFromNewKeys translate through it one step.
        /// </summary>
        Dictionary<uint, uint> newPointKeys = new Dictionary<uint, uint>();
        public PointDuplicates pointDuplicateData = new PointDuplicates();
        public DataRecorder.InstrumentSetup mcTempSetup = new DataRecorder.InstrumentSetup();

		#region Initialisation

		/// <summary>
		/// Only settings and empty dictionaries are set here; the MCD comes from SetMcd and the
		/// LandXML data from OpenLandXML or OpenLandXMLString, and the Get methods need both.
		/// </summary>
		public LandXMLManager(CurrentSettings set)
		{
			Initial(set);
		}

        /// <summary>
        /// PasteOnly is set after Initial, which does not touch it.
        /// </summary>
        public LandXMLManager(CurrentSettings set, bool pasteOnly)
        {
            Initial(set);
            PasteOnly = pasteOnly;
        }

		/// <summary>
		/// Capacity 100 is only a starting size; the dictionaries grow as needed.
		/// </summary>
		private void Initial(CurrentSettings set)
		{
			pgmset = set;
			PointRefList = new Dictionary<string, uint>(100);
			MonumentList = new Dictionary<string, Monument>(100);
			CgPointList = new Dictionary<string, CgPoint>(100);
		}

        /// <summary>
        /// Besides setting the target MCD this empties or creates PointDs, so each MCD starts with
        /// an empty coordinate list and storeCgPoint, which collects only into an existing list,
        /// has one to fill.
        /// </summary>
        public void SetMcd(MCD data)
        {
            mcd = data;
            ClearVectors();
        }

        //
        //Record the vector required to move the LandXML into the drawing
        //
        public void ClearVectors()
        {
            // An existing list is emptied in place rather than replaced, so a list already
            // returned by GetLxCgPointsForPaste is emptied too.
            if (PointDs != null)
            {
                PointDs.Clear();
            }
            else
            {
                PointDs = new ArrayList();
            }
        }

        /// <summary>
        /// The vector is in world units: GetLXCgPointCoords adds it after converting from LandXML
        /// units, X to the first stored coordinate and Y to the second.
        /// </summary>
        public void SetVector(PointD vector)
        {
            ApplyVector = true;
            VectorToApply = vector;
        }

        public void SetScale(PointD scale)
        {
            ScaleToApply = scale;
        }

		#endregion

		//end constructors

        public MCD GetMcd()
        {
			return mcd;
        }

        //
        //Set options for processing data
        //
        public void SetProcessingParameters(AsciiManager ascii, bool touchVersion)
        {
            // With touchVersion every section is switched on and ascii is not read, so it may be
            // null in that case.
            if (touchVersion)
            {
                ProcessPoints = true;
                ProcessSurveys = true;
                ProcessPlanFeatures = true;
                ProcessParcels = true;
                ProcessAlignments = true;
                ProcessSurfaces = true;
                return;
            }

            // Each switch is on only when its command value equals "Y" exactly; "y", an empty
            // string, null or any other value turns it off.
            ProcessPoints = ascii.GetCommand("A10cb") == "Y";
            ProcessSurveys = ascii.GetCommand("A20cb") == "Y";
            ProcessPlanFeatures = ascii.GetCommand("A30cb") == "Y";
            ProcessParcels = ascii.GetCommand("A32cb") == "Y";
            ProcessAlignments = ascii.GetCommand("A34cb") == "Y"; 
            ProcessSurfaces = ascii.GetCommand("A40cb") == "Y";
        }

        /// <summary>
        /// Clears and drops the four lookup collections; lxData, mcd and newPointKeys stay
        /// referenced. Methods that use these collections, such as storeCgPoint or GetCgPoint,
        /// would throw NullReferenceException afterwards, so the instance is finished once
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            if (PointRefList != null)
            {
                PointRefList.Clear();
                PointRefList = null;
            }
            if (MonumentList != null)
            {
                MonumentList.Clear();
                MonumentList = null;
            }
            if (CgPointList != null)
            {
                CgPointList.Clear();
                CgPointList = null;
            }
            if (PointDs != null)
            {
                PointDs.Clear();
                PointDs = null;
            }
        }

        /// <summary>
        /// Sets the Observation target point desc param by extracting from the CgPoint data.
        /// </summary>
        ///<param name="obs">Observation we are checking for target point desc data</param>
        public void SetTargetPointDesc(DataRecorder.Observation obs)
        {
            // Looks up the observation's target name in CgPointList, which is filled only by
            // storing CgPoints outside paste mode; with no match the observation is left
            // unchanged.
            CgPoint cgp = this.GetCgPoint(obs.targetPointName);
            if(cgp != null)
            {
                obs.targetPointDesc = cgp.desc;
            }
        }

        public ArrayList GetLxCgPointsForPaste(string DefaultCode, bool toArray)
        {
            // Setting PasteTrackerOnly makes storeCgPoint collect coordinates without writing to
            // the MCD, and it stays set for this instance. ClearVectors runs first so the result
            // holds only this call's points; the list returned is PointDs itself, so a later
            // ClearVectors or SetMcd empties it.
            PasteTrackerOnly = true;
            ClearVectors();
            GetLxCgPoints(DefaultCode);
            return PointDs;
        }

        /// <summary>
        /// Get LandXML CgPoints data
        /// </summary>
        ///<param name="DefaultCode">Point Code used for data with no code.</param>
        public void GetLxCgPoints(string DefaultCode)
        {
            // One Utility_Data serves every group in this call: a group with its own code replaces
            // ud.DefaultCode and the change is not undone after the group, so later groups without
            // a code use the last code set.
            Utility_Data ud = new Utility_Data(pgmset.GetFieldSettings, DefaultCode);

            // lxData must already be loaded by an Open method; with no Items nothing is stored.
            if (lxData.Items != null)
            {
                foreach (object item in lxData.Items)
                {
                    // The exact type test matches CgPoints items only, not types derived from
                    // them.
                    if (item.GetType() == typeof(CgPoints))
                    {
                        CgPoints points = (CgPoints)item;
                        storeCgPoints(points, ud);
                    }
                }
            }
        }

        /// <summary>
        /// Walks one CgPoints group depth first: its own points, then each nested group with the
        /// same Utility_Data.
        /// </summary>
        void storeCgPoints(CgPoints points, Utility_Data ud)
        {
            if (!string.IsNullOrEmpty(points.code))
            {
                // A group code is trimmed and upper-cased, e.g. " fence " becomes "FENCE", and
                // serves points that have no code or desc of their own.
                ud.DefaultCode = points.code.Trim().ToUpper();
            }

            if (points.CgPoint != null)
            {
                foreach (PointType p in points.CgPoint)
                {
                    if (p != null)
                    {
                        // allowDuplicate is true here, so a point whose coordinates match an
                        // existing MCD point still gets its own entry instead of reusing that
                        // number.
                        storeCgPoint(p, true, ud);
                    }
                }
            }

            if (points.CgPoints1 != null)
            {
                foreach (CgPoints p in points.CgPoints1)
                {
                    if (p != null)
                    {
                        storeCgPoints(p, ud);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a line or arc end to a point number and records it, with its coordinates, in
        /// mcCoordGeom under the given role. Duplicates are not allowed, so an end at the position
        /// of an existing MCD point reuses that point's number. When the end carried no
        /// coordinates, for example only a pntRef to a point stored earlier, its position is read
        /// back from the MCD point with that number.
        /// </summary>
        uint GetOrStoreCgPoint(PointType point, CoordinateGeometry.PointType type, CoordinateGeometry mcCoordGeom, Utility_Data ud)
        {
            bool coordsFound = false;
            PointD coords = new PointD();
            // storeCgPoint copies found coordinates into coords only in paste mode; the MCD lookup
            // below runs only when none were found and a number was returned.
            uint pointvar = storeCgPoint(point, false, ud, null, ref coordsFound, coords);
            if (pointvar != 0 && !coordsFound)
            {
                MCfilept mcp = mcd.GetFilePoint(pointvar);
                if (mcp != null)
                {
                    coords.Copy(mcp.GetPointD());
                }
            }
            mcCoordGeom.SetData(type, pointvar, coords);
            return pointvar;
        }

        /// <summary>
        /// Store one LandXML point in the Dictionary or List.
        /// </summary>
        ///<param name="point">An LandXML point</param>
        ///<param name="allowDuplicate">Allow process point as new point even if it is a PntRef</param>
        uint storeCgPoint(PointType point, bool allowDuplicate, Utility_Data ud)
        {
            //Only copy CGPoints
            if (!PasteTrackerOnly && point is CgPoint && !string.IsNullOrEmpty(point.name))
            {
                // The key is point.name as given, untrimmed, while numbering uses the trimmed
                // name; a later point with the same name replaces the stored one.
                CgPoint cgPoint = (CgPoint)point;

                if (CgPointList.ContainsKey(point.name))
                {
                    //overwrite old copy
                    CgPointList[point.name] = cgPoint;
                }
                else
                {
                    CgPointList.Add(point.name, cgPoint);
                }
            }
            bool coordsFound = false;
            // Passes no override code and no output point; the coordsFound result is dropped.
            return storeCgPoint(point, allowDuplicate, ud, null, ref coordsFound, null);
        }

        /// <summary>
        /// Store one LandXML point in the mcd.MCpointlist Dictionary.
        /// </summary>
        ///<param name="point">An LandXML point</param>
        uint storeCgPoint(PointType point, bool allowDuplicate, Utility_Data ud, string overrideCode, ref bool coordsFound, PointD thisPoint)
        {
            // Returns the MCD point number for the LandXML point: from a numeric name, from
            // PointRefList, from an existing point at the same coordinates, or a fresh number from
            // the MCD. ptno is the number to use; currentptno is the number a numeric pntRef
            // gives, kept for reference-only points further down.
            uint ptno = 0;
            uint currentptno = 0;
            string pointref = point.pntRef;
            string pointname = point.name;
            string pointcode = point.code;
            string desc = point.desc;
            double returnval = 0;
            bool containsCode = true;

            // Name, reference, code and desc are compared and parsed after trimming; the raw
            // point.pntRef and point.name are still the PointRefList keys further down.
            if (!string.IsNullOrEmpty(pointref))
            {
                pointref = pointref.Trim();
            }
            if (!string.IsNullOrEmpty(pointname))
            {
                pointname = pointname.Trim();
            }
            if (!string.IsNullOrEmpty(pointcode))
            {
                pointcode = pointcode.Trim();
            }
            if (!string.IsNullOrEmpty(point.desc))
            {
                desc = point.desc.Trim();
            }

            // desc is joined to the code unless they match ignoring case: code "TREE" with desc
            // "oak" gives "TREE oak", code "Tree" with desc "TREE" keeps "Tree", and an empty code
            // takes the desc alone.
            if (!string.IsNullOrEmpty(desc))
            {
                if (String.IsNullOrEmpty(pointcode))
                {
                    pointcode = desc;
                }
                else if (pointcode.ToLower() != desc.ToLower())
                {
                    pointcode = pointcode + " " + desc;
                }
            }

            // Each of name and reference stands in for the other when empty, so a point given only
            // pntRef "25" is parsed as name "25" too.
            if (String.IsNullOrEmpty(pointname))
            {
                pointname = pointref;
            }
            else if (String.IsNullOrEmpty(pointref))
            {
                pointref = pointname;
            }

            // Filled by GetLXCgPointCoords with converted first, second and height values; all
            // zero until then.
            double[] coords = new double[3];

            // A numeric reference is truncated to an integer, e.g. "105.7" gives 105; a
            // non-numeric reference leaves currentptno at 0.
            if (Double.TryParse(pointref, out returnval))
            {
                currentptno = (uint)returnval;
            }
            // A numeric name sets the point number directly; otherwise a reference already in
            // PointRefList returns its number at once, storing nothing and collecting no
            // coordinates.
            if (Double.TryParse(pointname, out returnval))
            {
                ptno = (uint)returnval;
            }
            else if (!String.IsNullOrEmpty(pointref) && PointRefList.ContainsKey(pointref))
            {
                //The pointref is used by the name or ptno because this is an old version of LandXML and only the pointref has been used
                return PointRefList[pointref]; //so return the actual point number
            }

            // A new number is taken from the MCD only when the name did not supply one.
            if (ptno == 0 && mcd != null)
            {
                // Without an MCD the number stays 0.
                ptno = mcd.GetNextAvailablePointNo();
            }

            // With no code or desc the code comes from overrideCode, which GetLxSurfacesData
            // passes as the surface name, else from ud.DefaultCode; containsCode records that the
            // file gave none.
            if (String.IsNullOrEmpty(pointcode))
            {
                containsCode = false;
                if (!string.IsNullOrEmpty(overrideCode))
                {
                    pointcode = overrideCode;
                }
                else
                {
                    pointcode = ud.DefaultCode;
                }
            }
            bool hasheight = false;
            

            // Coordinates are read only for point geometry. GetLXPointTypeCoords resets
            // coordsFound; for any other geometry coordsFound keeps the value the caller passed in
            // and coords stays zero.
            if (point.pointGeometry == pointGeometryType.point)
            {
                hasheight = GetLXPointTypeCoords(ref coords, point.Text, ref coordsFound);
            }

            // Paste mode ends here with the number only. A caller-supplied thisPoint receives the
            // first two coordinates when they were found; otherwise one entry built from coords,
            // zero when nothing was read, is added to PointDs.
            if (this.PasteTrackerOnly && PointDs != null)
            {
                if (thisPoint != null & coordsFound)
                {
                    thisPoint.Copy(coords[0], coords[1]);
                }
                else
                {
                    PointDs.Add(new PointD(coords[0], coords[1]));
                }
                return ptno;
            }

            // readGPSHeight starts equal to coordsFound, so each test below that needs both means
            // that coordinates were read.
            bool readGPSHeight = coordsFound;
            //check for duplicate coords
            if (!allowDuplicate & coordsFound && mcd != null)
            {
                // Unless duplicates are allowed, a point at a position FindMCPoint already knows
                // returns that point's number; nothing is stored and PointRefList gets no entry
                // for this point.
                uint foundpoint = mcd.FindMCPoint(coords[0], coords[1]);
                if (foundpoint > 0)
                {
                    //the coords already exist so return the exisitng ptno
                    return foundpoint;
                }
            }

            if (readGPSHeight & coordsFound)
            {
				// Use_Ptname_for_Featuredata
				//	If LandXml Point properties has Ptname, then use it to set the featurecode
				//	Import all other LandXML pointname as Desc 
				if ( !PasteOnly && point is CgPoint)
				{
	                bool pntnameset = !String.IsNullOrEmpty( point.name );
	                CgPoint cgp = (CgPoint)point;
	                bool hasCtrlIDProp = !String.IsNullOrEmpty( cgp.oID );
					// A control point with an oID gets the code "SSM " plus that oID, e.g. oID
					// "1234" gives "SSM 1234", replacing any code from the file.
					if( cgp.pntSurv == survPntType.control & hasCtrlIDProp )
					{
    	            	pointcode = "SSM " + cgp.oID;
					}
                    else if (pntnameset && string.IsNullOrEmpty(pointcode))
		            {
		                // pointcode is empty here only when the file code, desc, override code and
		                // ud.DefaultCode were all empty.
		                pointcode = point.name;
		            }
				}

                // Outside paste mode PointDs also collects every stored point, in storing order.
                if (this.PointDs != null)
                {
                    this.PointDs.Add(new PointD(coords[0], coords[1]));
                }
                // Height is narrowed to float; without a parsed height coords[2] holds
                // pgmset.NULLHeightWorld.
                MCfilept mcpoint = MCfilept.CreateMCfilept(mcd.IsUndoRedo, coords[0], coords[1], (float)coords[2], hasheight, 0, pointcode);

                // A monument overrides the code only when its pntRef equals the code that was
                // worked out; an Occupation monument falls back to the default code. A surface
                // point (P) has neither name nor reference.
                if (!string.IsNullOrEmpty(pointref) && MonumentList.ContainsKey(pointref))
                {
                    Monument mt = MonumentList[pointref];
                    // The comparison ignores case, so pntRef "M1" matches code "m1"; when they
                    // differ neither the code nor CodeSet is changed here.
                    if (String.Compare(mt.pntRef, mcpoint.code, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (mt.type != "Occupation")
                        {
                            mcpoint.code = mt.type;
                            mcpoint.CodeSet = true;
                        }
						else
						{
							mcpoint.code = ud.DefaultCode;
						}
                    }
                }
                else
                {
                    // A code that only repeats the reference, such as desc "P12" on a point with
                    // pntRef "P12", is replaced by ud.DefaultCode.
                    if (String.Compare(pointref, mcpoint.code, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        mcpoint.code = ud.DefaultCode;
                    }
	
					//containsCode is used to determine export file content
                    mcpoint.CodeSet = containsCode;
                }

                mcpoint.ptno = ptno;

                //Read and initialise the GPS height flag
                mcpoint.HeightSet = hasheight;
                // Two points with the same number, e.g. two named "5", leave only the later one in
                // MCpointlist.
                if (mcd.MCpointlist.ContainsKey(ptno))
                {
                    mcd.MCpointlist[ptno] = mcpoint;
                }
                else
                {
                    mcd.MCpointlist.Add(ptno, mcpoint);
                }
            }
			
            // For a stored point the first number recorded for a key is kept. For a point without
            // coordinates, such as a geometry end that only names a point, the number comes from
            // PointRefList or from a numeric pntRef rather than the fresh one.
            if (!String.IsNullOrEmpty(point.pntRef))
            {
                if (readGPSHeight & coordsFound)
                {
                    if (!PointRefList.ContainsKey(point.pntRef))
                        PointRefList[point.pntRef] = ptno;
                }
                else
                {
                    // Example: a point with pntRef "A1" and no coordinates, after "A1" was stored
                    // as 57, returns 57; a point with pntRef "40", no mapping and the name "B"
                    // returns 40.
                    if (PointRefList.ContainsKey(point.pntRef))
                    {
                        ptno = PointRefList[point.pntRef];
                    }
                    else if (currentptno != 0 && !Double.TryParse(pointname, out returnval))
                    {
                        ptno = currentptno;
                    }
                }
            }
            else if (!String.IsNullOrEmpty(point.name))
            {
                // A point with only a name records name to number the first time it is stored, so
                // later references by that name resolve to it.
                if (readGPSHeight & coordsFound && !PointRefList.ContainsKey(point.name))
                {
                    PointRefList[point.name] = ptno;
                }
            }
            return ptno;
        }

        /// <summary>
        /// Get a CgPoint from the CgPointList collection and returns null if not found.
        /// </summary>
        ///<param name="ptno">Point number to get</param>
        public CgPoint GetCgPoint(string ptno)
        {
            // Exact, case-sensitive lookup by name; an empty or unknown name gives null.
            if (!string.IsNullOrEmpty(ptno) && CgPointList.ContainsKey(ptno))
            {
                return CgPointList[ptno];
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Get a CgPoint from the CgPointList collection and returns null if not found.
        /// </summary>
        ///<param name="ptno">Point number to get</param>
        public CgPoint GetCgPoint(uint ptno)
        {
            // The number becomes plain digits, so 7 finds a point named "7" but not one named
            // "007".
            return GetCgPoint(ptno.ToString());
        }

        /// <summary>
        /// Check if CgPoint exists
        /// </summary>
        ///<param name="name">Point number to check if exists</param>
        public bool IsPointInCgPoints(string name)
        {
            // Checks PointRefList, not CgPointList: true for any name or reference that received a
            // number when stored with coordinates, including surface and geometry points.
            return PointRefList.ContainsKey(name);
        }

        /// <summary>
        /// Convert LandXML PointType coordinates by resolving string to double and convert from landxml to mc world units
        /// </summary>
        ///<param name="coords">double array of coords</param>
        ///<param name="datain">string coords eg. 999.534 53.234 43.543</param>
        ///<param name="coordsFound">true if coords were found</param>
        ///<returns>true if height coords exist</returns>
        public bool GetLXPointTypeCoords(ref double[] coords, string[] datain, ref bool coordsFound)
        {
            // Reads only the first text element. When that is empty or whitespace, coordsFound is
            // false and coords is left as it was, not zeroed.
            bool hasheight = false;
			coordsFound = false;
            if (datain != null && datain.Length > 0)
            {
                string coordData = datain[0].Trim();
                if (coordData.Length > 0)
                {
                    hasheight = GetLXCgPointCoords(ref coords, coordData);
					coordsFound = true;
                }
            }
            return hasheight;
        }

        /// <summary>
        /// Convert LandXML CgPoint coordinates by resolving string to double and convert from landxml to mc world units
        /// </summary>
        ///<param name="coords">double array of coords</param>
        ///<param name="data">string coords eg. 999.534 53.234 43.543</param>
        ///<returns>hasheight, true if height coords exist</returns>
        public bool GetLXCgPointCoords(ref double[] coords, string data)
        {
			// Parses up to coords.Length numbers from a space- or comma-separated string, converts
			// them to world units and applies the shift. Tokens that are not numbers are skipped
			// without using a slot. coords must hold at least three values, since the height slot
			// is written in every case.
			bool hasheight = false;
            double tempdata = 0;
            // Zeroing first means missing values read as 0, e.g. a single number leaves the second
            // coordinate at 0 before conversion.
            for (int i = 0; i < coords.Length; i++) { coords[i] = 0; }

            string[] news = StringTools.StringToCleanStringArray(data, new char[] { ' ', ',' });
            int j = 0;
            foreach (string item in news)
            {
                // hasheight becomes true only when a third number is parsed: "100,200" has none
                // and "100 200 5" has one.
                if (j < coords.Length && double.TryParse(item, out tempdata))
                {
                    coords[j] = (double)tempdata;
                    if (j == 2)
                        hasheight = true;
                    j++;
                }
            }

            //
            //WORLD AND UNIT CONVERSIONS
            //
            //User unit conversion
            double northWorld = pgmset.ConvertDistanceFromUser(coords[1], unitManager.unitsLinear);
            // The first two values swap places: the second, converted with the linear units, goes
            // to coords[0] and the first to coords[1]. With a conversion that leaves values
            // unchanged and no shift, "100 200" gives coords[0]=200 and coords[1]=100; LandXML
            // writes northing first, so X becomes the second value.
            double eastWorld = pgmset.ConvertDistanceFromUser(coords[0], unitManager.unitsLinear);
            // The shift is added after unit conversion, so VectorToApply must be in world units.
            if (ApplyVector)
            {
                coords[0] = northWorld + VectorToApply.X;
                coords[1] = eastWorld + VectorToApply.Y;
            }
            else
            {
                coords[0] = northWorld;
                coords[1] = eastWorld;
            }
            // Without a parsed height coords[2] becomes pgmset.NULLHeightWorld rather than 0.
            if (hasheight)
            {
                coords[2] = pgmset.ConvertDistanceFromUser(coords[2], unitManager.unitsHeight);
            }
            else
            {
                coords[2] = pgmset.NULLHeightWorld;
            }
            return hasheight;
        }

        /// <summary>
        /// Get LandXML Monuments data as MCfilepts with the state ObsPt00 - ObsPt09 (this state can be reset later in the program to PMon00 etc.)
        /// </summary>	
        public void GetLxMonuments(string DefaultCode)
        {
            // Each monument's name has its OID removed and the monument is keyed by pntRef, a
            // later one replacing an earlier. Any exception, such as a null pntRef key, stops the
            // loop, shows a message and keeps the monuments read so far.
            try
            {
                Utility_Data ud = new Utility_Data(pgmset.GetFieldSettings, DefaultCode);

                if (lxData.Items != null)
                {
                    foreach (object item in lxData.Items)
                    {
                        if (item.GetType() == typeof(Monuments))
                        {
                            Monuments monnarray = (Monuments)item;
                            if (monnarray.Monument != null)
                            {
                                foreach (Monument monn in monnarray.Monument)
                                {
                                    monn.name = CStools.RemoveOIDFromLandXMLParcelName(monn.name);
                                    if (MonumentList.ContainsKey(monn.pntRef))
                                    {
                                        MonumentList[monn.pntRef] = monn;
                                    }
                                    else
                                    {
                                        MonumentList.Add(monn.pntRef, monn);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Base.MessageBox.Show("ERROR at GetMonuments: " + e.Message);
            }
        } //end GetLxMonuments

        /// <summary>
        /// Serializes each monument to an XML fragment keyed by its pntRef, which is also its
        /// MonumentList key.
        /// </summary>
        public Dictionary<string, string> GetLxMonumentsAsText()
        {
            Dictionary<string, string> texts = new Dictionary<string, string>();
            foreach (string key in MonumentList.Keys)
            {
                Monument monument = MonumentList[key];
                if (monument != null)
                {
                    texts.Add(monument.pntRef, GetXMLString(monument));
                }
            }
            return texts;
        }

        /// <summary>
        /// Pairs each monument's pntRef with the point number stored for it; monuments whose
        /// reference never got a number are left out, so call this after the points are stored.
        /// </summary>
        public Dictionary<string, uint> GetLxMonumentsTextKeys()
        {
            Dictionary<string, uint> keys = new Dictionary<string, uint>();
            foreach (string refKey in MonumentList.Keys)
            {
                Monument monument = MonumentList[refKey];
                if (monument != null)
                {
                    if (!string.IsNullOrEmpty(monument.pntRef) && PointRefList.ContainsKey(monument.pntRef))
                    {
                        keys.Add(monument.pntRef, PointRefList[monument.pntRef]);
                    }
                }
            }
            return keys;
        }

        /// <summary>
        /// Clearing Text before serializing leaves coordinates out of the fragment, and the stored
        /// CgPoint keeps Text null afterwards, so its coordinates can no longer be read from it.
        /// </summary>
        public Dictionary<string, string> GetLxCgPointsAsText()
        {
            Dictionary<string, string> texts = new Dictionary<string, string>();
            foreach (string key in CgPointList.Keys)
            {
                CgPoint cgp = CgPointList[key];
                if (cgp != null)
                {
                    cgp.Text = null;
                    texts.Add(cgp.name, GetXMLString(cgp));
                }
            }
            return texts;
        }

        /// <summary>
        /// Pairs each CgPoint name with its point number; names without an entry in PointRefList
        /// are skipped.
        /// </summary>
        public Dictionary<string, uint> GetLxCgPointsTextKeys()
        {
            Dictionary<string, uint> keys = new Dictionary<string, uint>();
            foreach (string refKey in CgPointList.Keys)
            {
                CgPoint cgp = CgPointList[refKey];
                if (cgp != null)
                {
                    if (!string.IsNullOrEmpty(cgp.name) && PointRefList.ContainsKey(cgp.name))
                    {
                        keys.Add(cgp.name, PointRefList[cgp.name]);
                    }
                }
            }
            return keys;
        }

        /// <summary>
        /// Serializes with the item's runtime type and no XML declaration, then passes the text
        /// through CStools.CleanXMLFragment.
        /// </summary>
        public string GetXMLString(object item)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(item.GetType());
            StringWriter writer = new StringWriter();
            XmlWriter xmlWrite = XmlWriter.Create(writer, GetXmlWriterSettings());
            xmlSerializer.Serialize(xmlWrite, item);
            string text = writer.ToString();
            text = CStools.CleanXMLFragment(text);
            writer.Close();
            return text;
        }

        /// <summary>
        /// Auto conformance lets a single element be written as a fragment, and CloseOutput closes
        /// the underlying writer when the XmlWriter closes.
        /// </summary>
        public static XmlWriterSettings GetXmlWriterSettings()
        {
            XmlWriterSettings wrSettings = new XmlWriterSettings()
            {
                OmitXmlDeclaration = true,
                ConformanceLevel = ConformanceLevel.Auto,
                CloseOutput = true,
            };
            return wrSettings;
        }

        /// <summary>
        /// Records newPtno to ptno only when they differ, and the first record for a newPtno is
        /// kept. Example: StoreNewPointKey(120, 45) maps 120 to 45.
        /// </summary>
        public void StoreNewPointKey(uint newPtno, uint ptno)
        {
            if (newPtno != ptno )
            {
                if (!newPointKeys.ContainsKey(newPtno))
                {
                    newPointKeys.Add(newPtno, ptno);
                }
            }
        }

        /// <summary>
        /// Translates in place, one step: with 120 mapped to 45, { 120, 7 } becomes { 45, 7 }; a 45
        /// that is itself mapped is not followed further.
        /// </summary>
        public void SetNewPointKeys(uint[] ptnos)
        {
            for (int i = 0; i < ptnos.Length; i++)
            {
                if (newPointKeys.ContainsKey(ptnos[i]))
                {
                    ptnos[i] = newPointKeys[ptnos[i]];
                }
            }
        }

        /// <summary>
        /// Returns the mapped number, or pointvar unchanged when it has no mapping.
        /// </summary>
        public uint GetNewPointFromNewKeys(uint pointvar)
        {
            if (newPointKeys.ContainsKey(pointvar))
            {
                return newPointKeys[pointvar];
            }
            return pointvar;
        }

        /// <summary>
        /// Get LandXML Survey data as MCinstrumentsetups with the InstrumentType "Survey"
        /// </summary>
        public ArrayList GetLxSurveyData(string DefaultCode)
        {
            // Builds one DataRecorder.InstrumentSetup per GPSPosition and per InstrumentSetup in
            // each Survey, in file order. Coordinates go through GetLXCgPointCoords, so unit
            // conversion and any shift from SetVector apply; the coords array is reused but zeroed
            // by each read.
            ArrayList surveysetups = new ArrayList();
            double[] coords = new double[3];

            if (lxData.Items != null)
            {
                foreach(object item in lxData.Items)
                {
                    if(item.GetType() == typeof(Survey))
                    {
                        //Get Survey Item Data
                        Survey surveyData = (Survey)item;
                        //GPS and observation data stored under Survey
                        if (surveyData.Items != null)
                        {
                            foreach (object surveyitem in surveyData.Items)
                            {
                                //GPSPosition or InstrumentSetup
                                if (surveyitem.GetType() == typeof(GPSPosition))
                                {
                                    GPSPosition gpsdata = (GPSPosition)surveyitem;
                                    DataRecorder.InstrumentSetup gpsComputedSetup = new DataRecorder.InstrumentSetup();
                                    // The setup is listed before it is filled, so it appears in
                                    // the result even when no coordinates are found.
                                    surveysetups.Add(gpsComputedSetup);
                                    gpsComputedSetup.IsGPSData = true;
                                    DataRecorder.Observation obs = new DataRecorder.Observation(DataRecorder.ObservationType.Coordinate);
                                    gpsComputedSetup.rawObservations.Add(obs);

                                    //GPSPositions store code differently - look under features
                                    if (gpsdata.Items != null)
                                    {
                                        foreach (object gpsiteminner in gpsdata.Items)
                                        {
                                            //Feature 
                                            if (gpsiteminner.GetType() == typeof(Feature))
                                            {
                                                // Each Feature under the position sets the code; a
                                                // later Feature replaces an earlier one, and a
                                                // Feature giving an empty code leaves the previous
                                                // one.
                                                string cdString = GetTargetPointCodeFromFeature((Feature)gpsiteminner, gpsdata.TargetPoint.desc);
                                                if (!string.IsNullOrEmpty(cdString))
                                                {
                                                    obs.targetPointCode = cdString;
                                                }
                                            }
                                            
                                        }
                                    }

                                    //Store LandXML GPSQC in Target Point Code
                                    if (gpsdata.GPSQCInfoLevel1.GPSSolnType != GPSSolutionTypeEnum.Fixed
                                        && gpsdata.GPSQCInfoLevel1.GPSSolnType != GPSSolutionTypeEnum.Code)
                                    {
                                        // Any solution type other than Fixed or Code is appended
                                        // after a space by its enum name, so code "TREE" becomes
                                        // "TREE " plus that name; with no code the result starts
                                        // with a space.
                                        obs.targetPointCode = obs.targetPointCode + " " + gpsdata.GPSQCInfoLevel1.GPSSolnType.ToString();
                                    }

                                    //GPSPosition Coordinates
                                    string[] data = gpsdata.TargetPoint.Text;
                                    // The same converted coordinates become both the station
                                    // position and a coordinate observation on it; with no
                                    // coordinate text neither is set and no name is taken from the
                                    // target point.
                                    if (data != null && data.Length > 0)
                                    {
                                        bool hasheight = GetLXCgPointCoords(ref coords, data[0]);
                                        //Station coords
                                        gpsComputedSetup.SetCoordinates(coords, hasheight);

                                        gpsComputedSetup.pointName = gpsdata.TargetPoint.name;
                                        //Observation on station
                                        obs.SetCoordinates(gpsComputedSetup.e, gpsComputedSetup.n, gpsComputedSetup.h, hasheight, pgmset.NULLHeightWorld);
                                        obs.targetPointName = gpsdata.TargetPoint.name;
                                    }
                                }
                                else if (surveyitem.GetType() == typeof(InstrumentSetup))
                                {
                                    InstrumentSetup lxSetup = (InstrumentSetup)surveyitem;

                                    //Create instrument setup
                                    DataRecorder.InstrumentSetup mcStationSetup = new DataRecorder.InstrumentSetup();
                                    surveysetups.Add(mcStationSetup);

                                    // SetFrom receives the setup id and station name; instrument
                                    // height is converted with the height units and both azimuths
                                    // with the angular units.
                                    mcStationSetup.SetFrom(lxSetup.id, lxSetup.stationName);
                                    //if a ID does not exist this is also used as the instrument name
                                    mcStationSetup.instrumentHeight = (float)pgmset.ConvertDistanceFromUser(lxSetup.instrumentHeight, this.unitManager.unitsHeight);
                                    mcStationSetup.azimuth = pgmset.ConvertAngularFromUser(lxSetup.orientationAzimuth, unitManager.unitsAngular);
                                    mcStationSetup.circle = pgmset.ConvertAngularFromUser(lxSetup.circleAzimuth, unitManager.unitsAngular);
                                    // SetSwing(true) stays unless a Backsight follows, which
                                    // replaces azimuth and circle with its own values and calls
                                    // SetSwing(false).
                                    mcStationSetup.SetSwing(true);

                                    // First pass over the setup's items takes backsight, station
                                    // code and station point, so the station is complete before
                                    // SetFromTo and the observations of the second pass, whatever
                                    // the item order in the file.
                                    if (lxSetup.Items != null)
                                    {
                                        foreach (object siteminner in lxSetup.Items)
                                        {
                                            //Backsight information
                                            if (siteminner.GetType() == typeof(Backsight))
                                            {
                                                Backsight lxbacksight = (Backsight)siteminner;

                                                mcStationSetup.azimuth = pgmset.ConvertAngularFromUser(lxbacksight.azimuth, unitManager.unitsAngular);
                                                mcStationSetup.circle = pgmset.ConvertAngularFromUser(lxbacksight.circle, unitManager.unitsAngular);
                                                mcStationSetup.SetSwing(false);

                                                if (lxbacksight.BacksightPoint != null)
                                                {
                                                    mcStationSetup.backsightName = lxbacksight.BacksightPoint.pntRef;
                                                }
                                            }
                                            else if (siteminner.GetType() == typeof(Feature))
                                            {
                                                Feature point = (Feature)siteminner;
                                                // A Feature sets the station code only when it has
                                                // one; a station point read after it overwrites the
                                                // code, even with an empty one, which then falls
                                                // back to the point name.
                                                if (!String.IsNullOrEmpty(point.code))
                                                {
                                                    mcStationSetup.pointCode = point.code;
                                                }
                                            }
                                            else if (siteminner.GetType() == typeof(PointType))
                                            {
                                                // Exact type test, so an item typed as CgPoint does
                                                // not match here.
                                                PointType point = (PointType)siteminner;
                                                // pntRef is preferred to name; with neither,
                                                // pointName is not changed here.
                                                if (!string.IsNullOrEmpty(point.pntRef))
                                                {
                                                    mcStationSetup.pointName = point.pntRef;
                                                }
                                                else if (!string.IsNullOrEmpty(point.name))
                                                {
                                                    mcStationSetup.pointName = point.name;
                                                }
                                                mcStationSetup.pointCode = point.code;
                                                mcStationSetup.pointDesc = point.desc;
                                                if (string.IsNullOrEmpty(mcStationSetup.pointCode))
                                                {
                                                    // An empty code falls back to the point name, e.g. a
                                                    // station point "STN1" with no code gets code
                                                    // "STN1".
                                                    mcStationSetup.pointCode = mcStationSetup.pointName;
                                                }
                                                string[] data = point.Text;
                                                if (data != null && data.Length > 0)
                                                {
                                                    bool hasheight = GetLXCgPointCoords(ref coords, data[0]);
                                                    mcStationSetup.SetCoordinates(coords, hasheight);
                                                    // The station's own coordinate observation copies
                                                    // its code, name and desc.
                                                    DataRecorder.Observation obs = new DataRecorder.Observation();
                                                    mcStationSetup.rawObservations.Add(obs);
                                                    obs.SetCoordinates(mcStationSetup.e, mcStationSetup.n, mcStationSetup.h);
                                                    obs.targetPointCode = mcStationSetup.pointCode;
                                                    obs.targetPointName = mcStationSetup.pointName;
                                                    obs.targetPointDesc = mcStationSetup.pointDesc;
                                                }
                                            }
                                        }   //endforeach
                                    }   //endif lxSetup.Items != null

                                    // SetFromTo runs between the passes, once the station's point
                                    // data is known.
                                    mcStationSetup.SetFromTo();
                                    if (lxSetup.Items != null)
                                    {
                                        //Store each observation in this instrument setup
                                        foreach (object siteminner in lxSetup.Items)
                                        {
                                            if (siteminner.GetType() == typeof(RawObservation))
                                            {
                                                RawObservation lxRawObs = (RawObservation)siteminner;

                                                // The type stays Unknown unless one of the angle and
                                                // distance sets below is complete.
                                                DataRecorder.Observation mcRawObs = new DataRecorder.Observation(DataRecorder.ObservationType.Unknown);
                                                mcStationSetup.rawObservations.Add(mcRawObs);

                                                mcRawObs.purpose = lxRawObs.purpose.ToString();
                                                mcRawObs.setupID = lxRawObs.setupID;
                                                mcRawObs.prismht = pgmset.ConvertDistanceFromUser(lxRawObs.targetHeight, this.unitManager.unitsHeight);
                                                if (lxRawObs.TargetPoint != null)
                                                {
                                                    mcRawObs.targetPointCode = lxRawObs.TargetPoint.code;
                                                    mcRawObs.targetPointName = lxRawObs.TargetPoint.name;
                                                    mcRawObs.targetPointDesc = lxRawObs.TargetPoint.desc;
                                                    // A pntRef replaces the name as the target, so
                                                    // observations to a referenced point carry the
                                                    // reference.
                                                    if (!string.IsNullOrEmpty(lxRawObs.TargetPoint.pntRef))
                                                    {
                                                        mcRawObs.targetPointName = lxRawObs.TargetPoint.pntRef;
                                                    }
                                                }

                                                // Offsets are copied only when their Specified flag
                                                // is set; the others keep the Observation's own
                                                // values.
                                                if (lxRawObs.OffsetVals != null)
                                                {
                                                    if (lxRawObs.OffsetVals.offsetInOutSpecified)
                                                    {
                                                        mcRawObs.offsetInOut = pgmset.ConvertDistanceFromUser(lxRawObs.OffsetVals.offsetInOut, unitManager.unitsLinear);
                                                    }
                                                    if (lxRawObs.OffsetVals.offsetLeftRightSpecified)
                                                    {
                                                        mcRawObs.offsetLeftRight = pgmset.ConvertDistanceFromUser(lxRawObs.OffsetVals.offsetLeftRight, unitManager.unitsLinear);
                                                    }
                                                    if (lxRawObs.OffsetVals.offsetUpDownSpecified)
                                                    {
                                                        mcRawObs.offsetUpDown = pgmset.ConvertDistanceFromUser(lxRawObs.OffsetVals.offsetUpDown, unitManager.unitsLinear);
                                                    }
                                                }

                                                // The slope form wins when both sets are present:
                                                // horizontal angle, zenith angle and slope distance
                                                // give SlopeDistance; otherwise horizontal angle
                                                // with horizontal and vertical distances give
                                                // HorizontalDistance.
                                                if (lxRawObs.horizAngleSpecified
                                                    && lxRawObs.zenithAngleSpecified
                                                    && lxRawObs.slopeDistanceSpecified
                                                    )
                                                {
                                                    mcRawObs.ObservationType = DataRecorder.ObservationType.SlopeDistance;
                                                    mcRawObs.ha = pgmset.ConvertAngularFromUser(lxRawObs.horizAngle, unitManager.unitsAngular);
                                                    mcRawObs.va = pgmset.ConvertAngularFromUser(lxRawObs.zenithAngle, unitManager.unitsAngular);
                                                    mcRawObs.sd = pgmset.ConvertDistanceFromUser(lxRawObs.slopeDistance, unitManager.unitsLinear);
                                                }
                                                else if (lxRawObs.horizAngleSpecified
                                                    && lxRawObs.horizDistanceSpecified
                                                    && lxRawObs.vertDistanceSpecified
                                                    )
                                                {
                                                    mcRawObs.ObservationType = DataRecorder.ObservationType.HorizontalDistance;

                                                    mcRawObs.ha = pgmset.ConvertAngularFromUser(lxRawObs.horizAngle, unitManager.unitsAngular);
                                                    mcRawObs.hd = pgmset.ConvertDistanceFromUser(lxRawObs.horizDistance, unitManager.unitsLinear);
                                                    mcRawObs.vd = pgmset.ConvertDistanceFromUser(lxRawObs.vertDistance, unitManager.unitsLinear);
                                                }

                                                if (lxRawObs.Items != null) 
                                                {
                                                    foreach (object siteminner2 in lxRawObs.Items)
                                                    {
                                                        //Feature 
                                                        if (siteminner2.GetType() == typeof(Feature))
                                                        {
                                                            // The current code is passed as desc, so a Feature
                                                            // named "FN" with no string property on a target
                                                            // coded "12" gives "FN/12".
                                                            string cdString = GetTargetPointCodeFromFeature2((Feature)siteminner2, mcRawObs.targetPointCode);
                                                            if (!string.IsNullOrEmpty(cdString))
                                                            {
                                                                mcRawObs.targetPointCode = cdString;
                                                            }
                                                        }

                                                    }
                                                }
                                                // With no code from the target or its features, the
                                                // target name serves as the code.
                                                if (string.IsNullOrEmpty(mcRawObs.targetPointCode))
                                                {
                                                    mcRawObs.targetPointCode = mcRawObs.targetPointName;
                                                }
                                            }
                                        }   //endforeach
                                    }   //endif lxSetup.Items != null
                                }   //endif InstrumentSetup
                            }   //end foreach  var in survey.Items
                        }   //endif survey.Items != null
                    }   //end if survey
                }   //end forach
            }   //end if lxData.Items != null
            return surveysetups;
        }

        /// <summary>
        /// Get LandXML Alignment data as MCinstrumentsetups with the InstrumentType "Alignment"
        /// </summary>
        public ArrayList GetLxAlignmentData(string DefaultCode)
        {
            // Each top-level Alignment and every nested one becomes a Polyline in one flat list, a
            // parent before its children.
            ArrayList parcels = new ArrayList();
            Utility_Data ud = new Utility_Data(pgmset.GetFieldSettings, DefaultCode);
            if (lxData.Items != null)
            {
                foreach (object item in lxData.Items)
                {
                    if (item.GetType() == typeof(Alignments))
                    {
                        Alignments alignments = (Alignments)item;
                        if (alignments.Alignment != null)
                        {
                            for (int i = 0; i < alignments.Alignment.Length; i++)
                            {
                                StoreLxAlignment(alignments.Alignment[i], parcels, ud);
                            }
                        }
                    }
                }
            }
            return parcels;
        }

        /// <summary>
        /// Get LandXML Parcels data as MCinstrumentsetups with the InstrumentType "Parcel"
        /// </summary>
        public ArrayList GetLxParcelsData(string DefaultCode)
        {
            // Same walk for Parcels: each parcel and nested parcel becomes a Polyline in one flat
            // list, parent first.
            ArrayList parcels = new ArrayList();
            Utility_Data ud = new Utility_Data(pgmset.GetFieldSettings, DefaultCode);
            if (lxData.Items != null)
            {
                foreach (object item in lxData.Items)
                {
                    if (item.GetType() == typeof(Parcels))
                    {
                        Parcels lxparcels = (Parcels)item;
                        if (lxparcels.Parcel != null)
                        {
                            for (int i = 0; i < lxparcels.Parcel.Length; i++)
                            {
                                StoreLxParcel(lxparcels.Parcel[i], parcels, ud);
                            }
                        }
                    }
                }
            }
            return parcels;
        }

        /// <summary>
        /// Get LandXML PlanFeatures data as MCinstrumentsetups with the InstrumentType "PlanFeature"
        /// </summary>
        public ArrayList GetLxPlanFeaturesData(string DefaultCode)
        {
            // For each PlanFeatures group a LayerDefinition feature, if any, comes first in the
            // list, then one entry per plan feature: desc exactly "mcText" or "mcImage" gives a
            // FieldNote, anything else a Polyline.
            ArrayList parcels = new ArrayList();
            Utility_Data ud = new Utility_Data(pgmset.GetFieldSettings, DefaultCode);
            if (lxData.Items != null)
            {
                foreach (object item in lxData.Items)
                {
                    if (item.GetType() == typeof(PlanFeatures))
                    {
                        PlanFeatures planfeatures = (PlanFeatures)item;
                        if (planfeatures.PlanFeature != null)
                        {
                            JaltaRa.Feature feature = GetLayerFeature(planfeatures);
                            if (feature != null)
                            {
                                parcels.Add(feature);
                            }

                            for (int i = 0; i < planfeatures.PlanFeature.Length; i++)
                            {
                                PlanFeature lxplanfeature = planfeatures.PlanFeature[i];
                                if (lxplanfeature.desc == "mcText"
                                ||  lxplanfeature.desc == "mcImage")
                                {
                                    StoreLxPlanFeatureText(lxplanfeature, parcels);
                                }
                                else
                                {
                                    StoreLxPlanFeature(lxplanfeature, parcels, ud);
                                }
                            }
                        }
                    }
                }
            }
            return parcels;
        }

        /// <summary>
        /// Returns the first group Feature whose desc is exactly "LayerDefinition", converted by
        /// GetCSSurveyFeature; null when there is none.
        /// </summary>
        public JaltaRa.Feature GetLayerFeature(PlanFeatures lxPlanFeatures)
        {

            if (lxPlanFeatures.Feature != null && lxPlanFeatures.Feature.Length > 0)
            {
                foreach (Feature feature in lxPlanFeatures.Feature)
                {
                    if (feature.desc == "LayerDefinition")
                    {
                        return GetCSSurveyFeature(feature);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Builds a code from the feature's code attribute: with a string property it appends "0"
        /// and the string, e.g. code "FN" and string "5" give "FN05"; without one it appends "/"
        /// and desc, e.g. "TREE/oak"; with neither the code alone. An empty code attribute gives an
        /// empty result.
        /// </summary>
        public string GetTargetPointCodeFromFeature(Feature feature, string desc)
        {
            string cdString = "";

            JaltaRa.Feature mcfeature = GetCSSurveyFeature(feature);
            if (!string.IsNullOrEmpty(feature.code))
            {
                if (!string.IsNullOrEmpty(mcfeature.FeatureString))
                {
                    cdString = feature.code + "0" + mcfeature.FeatureString;
                }
                else if (!string.IsNullOrEmpty(desc))
                {
                    cdString = feature.code + "/" + desc;
                }
                else
                {
                    cdString = feature.code;
                }
            }
            return cdString;
        }

        /// <summary>
        /// Same idea using the feature name, taken from the name attribute or a "name" property;
        /// desc is appended as in "TREE/oak" only when there is no string property, and with no
        /// name the string alone, e.g. "5", is the code.
        /// </summary>
        public string GetTargetPointCodeFromFeature2(Feature feature, string desc)
        {
            string cdString = "";

            JaltaRa.Feature mcfeature = GetCSSurveyFeature(feature);
            if (!string.IsNullOrEmpty(mcfeature.Name))
            {
                if (!string.IsNullOrEmpty(mcfeature.FeatureString))
                {
                    cdString = mcfeature.Name + "0";
                }
                else if (!string.IsNullOrEmpty(desc))
                {
                    cdString = mcfeature.Name + "/" + desc;
                }
                else
                {
                    cdString = mcfeature.Name;
                }
            }
            // A string property is appended after any name-based code, e.g. name "FN" with string
            // "5" gives "FN05".
            if (!string.IsNullOrEmpty(mcfeature.FeatureString))
            {
                if (string.IsNullOrEmpty(cdString))
                {
                    cdString = mcfeature.FeatureString;
                }
                else
                {
                    cdString = cdString + mcfeature.FeatureString;
                }
            }
            return cdString;
        }

        /// <summary>
        /// Copies name and desc, then adds every property; labels "name", "desc" and "string",
        /// matched ignoring case, also set Name, Desc and FeatureString, a later property with the
        /// same label winning.
        /// </summary>
        public JaltaRa.Feature GetCSSurveyFeature(Feature item)
        {
            JaltaRa.Feature mcfeature = new JaltaRa.Feature();
            mcfeature.Name = item.name;
            mcfeature.Desc = item.desc;
            mcfeature.FeatureString = null;
            if (item.Property != null && item.Property.Length > 0)
            {
                foreach (Property featureprop in item.Property)
                {
                    mcfeature.AddProperty(featureprop.label, featureprop.value);
                    if (0 == string.Compare(featureprop.label, "name", true))
                    {
                        mcfeature.Name = featureprop.value;
                    }
                    if (0 == string.Compare(featureprop.label, "desc", true))
                    {
                        mcfeature.Desc = featureprop.value;
                    }
                    if (0 == string.Compare(featureprop.label, "string", true))
                    {
                        mcfeature.FeatureString = featureprop.value;
                    }
                }
            }
            return mcfeature;
        }

        /// <summary>
        /// Store one LandXML PlanFeatures as MCinstrumentsetup
        /// </summary>
        public void StoreLxPlanFeature(PlanFeature lxPlanFeature, ArrayList parcels, Utility_Data ud)
        {
            // The Polyline is listed before it is filled. CoordGeom items add segments and their
            // codes; PointType items only add their pntRef to Locations, null when the item has
            // none.
            Polyline mcpolyline = new Polyline(false);
            parcels.Add(mcpolyline);
            StringBuilder pointCodes = new StringBuilder();
            if (lxPlanFeature.Items != null)
            {
                foreach (object point in lxPlanFeature.Items)
                {
                    if (point.GetType() == typeof(CoordGeom))
                    {
                        string pointCode = StoreCoordGeometry(ud, (CoordGeom)point, mcpolyline.Geometry);
                        if (!string.IsNullOrEmpty(pointCode))
                        {
                            pointCodes.Append(pointCode);
                        }
                    }
                    else if (point.GetType() == typeof(PointType))
                    {
                        string pointRef = ((PointType)point).pntRef;
                        mcpolyline.Locations.Add(pointRef);
                    }
                }
            }
            mcpolyline.PointCodes = pointCodes.ToString();
        }

        /// <summary>
        /// The FieldNote's Type is the plan feature desc. Its text is the first string of the last
        /// FieldNote item, its insert point the first two converted coordinates of a PointType
        /// item, (0, 0) when that item has no coordinate text, and a Feature item sets the main
        /// attributes.
        /// </summary>
        public void StoreLxPlanFeatureText(PlanFeature lxPlanFeature, ArrayList parcels)
        {
            JaltaRa.FieldNote mctext = new JaltaRa.FieldNote();
            mctext.Type = lxPlanFeature.desc;
            parcels.Add(mctext);
            if (lxPlanFeature.Items != null)
            {
                foreach (object point in lxPlanFeature.Items)
                {
                    if (point.GetType() == typeof(FieldNote))
                    {
                        FieldNote fn = (FieldNote)point;
                        if (fn.Text != null && fn.Text.Length > 0)
                        {
                            mctext.Text = fn.Text[0];
                        }
                    }
                    else if (point.GetType() == typeof(PointType))
                    {
                        PointType pt = (PointType)point;
                        double[] coords = new double[3];
                        bool coordsFound = false;
                        GetLXPointTypeCoords(ref coords, pt.Text, ref coordsFound);
                        mctext.InsertPoint = new PointD(coords[0], coords[1]);
                    }
                    else if (point.GetType() == typeof(Feature))
                    {
                        Feature pt = (Feature)point;
                        mctext.SetMainAttributes(GetCSSurveyFeature(pt));
                    }
                }
            }
        }

        /// <summary>
        /// Store one LandXML Parcel as MCinstrumentsetup
        /// </summary>
        public void StoreLxParcel(Parcel lxParcel, ArrayList parcels, Utility_Data ud)
        {
            // Fills one Polyline for the parcel and, through recursion, separate Polylines for
            // nested parcels added after it; its point codes come only from its own CoordGeom
            // items.
            StringBuilder pointCodes = new StringBuilder();

            Polyline mcpolyline = new Polyline(true);
            parcels.Add(mcpolyline);

            // The name falls back from name to desc, loses any OID through
            // CStools.RemoveOIDFromLandXMLParcelName, and if still empty becomes "Parcel " plus
            // the parcel type, so the Name property is added in every case; e.g. desc " lot 5 "
            // gives "LOT 5".
            mcpolyline.Name = lxParcel.name;
            if (string.IsNullOrEmpty(mcpolyline.Name))
            {
                mcpolyline.Name = lxParcel.desc;
            }
            mcpolyline.Name = CStools.RemoveOIDFromLandXMLParcelName(mcpolyline.Name);
            if (string.IsNullOrEmpty(mcpolyline.Name))
            {
                mcpolyline.Name = "Parcel " + lxParcel.parcelType;
            }
            if (!string.IsNullOrEmpty(mcpolyline.Name))
            {
                mcpolyline.Name = mcpolyline.Name.Trim().ToUpper();
                mcpolyline.AddProperty("Name", mcpolyline.Name);
            }

            if (!string.IsNullOrEmpty(lxParcel.desc))
            {
                mcpolyline.AddProperty("Desc", lxParcel.desc);
            }

            if (lxParcel.areaSpecified)
            {
                // The area is converted with the area units before AreaText formats it.
                mcpolyline.AddProperty("Area", pgmset.AreaText(pgmset.ConvertDistanceFromUser(lxParcel.area, unitManager.unitsArea), 4));
            }

            //******* Copy from GetParcels *******
            if (lxParcel.Items != null)
            {
                foreach (object item in lxParcel.Items)
                {
                    if (item.GetType() == typeof(Parcels))
                    {
                        Parcels lxparcels = (Parcels)item;
                        if (lxparcels.Parcel != null)
                        {
                            for (int i = 0; i < lxparcels.Parcel.Length; i++)
                            {
                                StoreLxParcel(lxparcels.Parcel[i], parcels, ud);
                            }
                        }
                    }
                    else if (item.GetType() == typeof(PointType))
                    {
                        StorePointFromParcel((PointType)item, mcpolyline);
                    }
                    else if (item.GetType() == typeof(CoordGeom))
                    {
                        string pointCode = StoreCoordGeometry(ud, (CoordGeom)item, mcpolyline.Geometry);
                        if (!string.IsNullOrEmpty(pointCode))
                        {
                            pointCodes.Append(pointCode);
                        }
                    }
                }
            }
            // A Type still empty after the items falls back to the platform's localized parcel
            // name.
            if (string.IsNullOrEmpty(mcpolyline.Type))
            {
                mcpolyline.Type = Base.Platform.GetString("mc.Name.Parcel.Text");
            }
            mcpolyline.PointCodes = pointCodes.ToString();
        } //end StoreLxParcel

        /// <summary>
        /// Store one LandXML Alignment as MCinstrumentsetup
        /// </summary>
        public void StoreLxAlignment(Alignment lxParcel, ArrayList parcels, Utility_Data ud)
        {
            // Works like StoreLxParcel for alignments, but the name falls back only to desc: with
            // neither, the Name property is not added.
            StringBuilder pointCodes = new StringBuilder();
            Polyline mcpolyline = new Polyline(true);
            parcels.Add(mcpolyline);
            mcpolyline.Name = lxParcel.name;
            if (string.IsNullOrEmpty(mcpolyline.Name))
            {
                mcpolyline.Name = lxParcel.desc;
            }
            mcpolyline.Name = CStools.RemoveOIDFromLandXMLParcelName(mcpolyline.Name);
            if (!string.IsNullOrEmpty(mcpolyline.Name))
            {
                mcpolyline.Name = mcpolyline.Name.Trim().ToUpper();
                mcpolyline.AddProperty("Name", mcpolyline.Name);
            }
            if (!string.IsNullOrEmpty(lxParcel.desc))
            {
                mcpolyline.AddProperty("Desc", lxParcel.desc);
            }

            //******* Copy from GetAlignments *******
            if (lxParcel.Items != null)
            {
                foreach (object item in lxParcel.Items)
                {
                    if (item.GetType() == typeof(Alignments))
                    {
                        Alignments lxalignments = (Alignments)item;
                        if (lxalignments.Alignment != null)
                        {
                            for (int i = 0; i < lxalignments.Alignment.Length; i++)
                            {
                                StoreLxAlignment(lxalignments.Alignment[i], parcels, ud);
                            }
                        }
                    }
                    else if (item.GetType() == typeof(PointType))
                    {
                        StorePointFromParcel((PointType)item, mcpolyline);
                    }
                    else if (item.GetType() == typeof(CoordGeom))
                    {
                        string pointCode = StoreCoordGeometry(ud, (CoordGeom)item, mcpolyline.Geometry);
                        if (!string.IsNullOrEmpty(pointCode))
                        {
                            pointCodes.Append(pointCode);
                        }
                    }
                }
            }

            // A Type still empty falls back to the platform's localized alignment name.
            if (string.IsNullOrEmpty(mcpolyline.Type))
            {
                mcpolyline.Type = Base.Platform.GetString("mc.Name.Alignment.Text");
            }

            mcpolyline.PointCodes = pointCodes.ToString();
        } //end StoreLxAlignment


        /// <summary>
        /// Store one LandXML Parcel as MCinstrumentsetup
        /// </summary>
        public void StorePointFromParcel(PointType point, Polyline mcpolyline)
        {
            // Records the point's name as "Center", plus either its coordinate text as
            // "CenterCoords" or, with no text, its pntRef as "CenterPoint"; the coordinates stay
            // raw text, not converted.
            mcpolyline.AddProperty("Center", point.name);
            if (point.Text != null && point.Text.Length > 0)
            {
                mcpolyline.AddProperty("CenterCoords", point.Text[0]);
            }
            else
            {
                if (!string.IsNullOrEmpty(point.pntRef))
                {
                    mcpolyline.AddProperty("CenterPoint", point.pntRef);
                }
            }
        }

        /// <summary>
        /// Appends one CoordinateGeometry per segment or arc to geometry and returns the codes of
        /// only the items added here. Every end goes through GetOrStoreCgPoint, so ends become MCD
        /// points and an end at an existing position or with a known reference reuses that number.
        /// </summary>
        public string StoreCoordGeometry(Utility_Data ud, CoordGeom coordGeom, ArrayList geometry)
        {
            if (coordGeom == null || coordGeom.Items == null)
            {
                return "";
            }
            int startCount = geometry.Count;
            for (int i = 0; i < coordGeom.Items.Length; i++)
            {
                // A Line gives one segment from Start to End.
                if (coordGeom.Items[i].GetType() == typeof(Line))
                {
                    CoordinateGeometry mcCoordGeom = new CoordinateGeometry();
                    Line line = (Line)coordGeom.Items[i];
                    GetOrStoreCgPoint(line.Start, CoordinateGeometry.PointType.LineFrom, mcCoordGeom, ud);
                    GetOrStoreCgPoint(line.End, CoordinateGeometry.PointType.LineTo, mcCoordGeom, ud);
                    geometry.Add(mcCoordGeom);
                }
                else if (coordGeom.Items[i].GetType() == typeof(IrregularLine))
                {
                    CoordinateGeometry mcCoordGeom = new CoordinateGeometry();
                    IrregularLine line = (IrregularLine)coordGeom.Items[i];
                    // An IrregularLine becomes a chain: Start opens the first segment, each point
                    // of the list closes the current segment and opens the next from it, and End
                    // closes the last. Start S, points P1 and P2, and End E give S–P1, P1–P2 and
                    // P2–E.
                    GetOrStoreCgPoint(line.Start, CoordinateGeometry.PointType.LineFrom, mcCoordGeom, ud);
                    if (!string.IsNullOrEmpty(line.Item))
                    {
                        ArrayList points = new ArrayList();
                        string[] coords = line.Item.Split(new char[] { ' ' });
                        int count = 0;
                        PointType pointCoords = null;
                        // Only 2D and 3D point lists are split; for any other element the line is
                        // a single segment from Start to End.
                        if (line.ItemElementName == ItemChoiceType.PntList2D || line.ItemElementName == ItemChoiceType.PntList3D)
                        {
                            // 2 extra cases here due to always having 3 coords (e,n,h) for a CgPoint.
                            // pntList2D and pntList3D is to work around this bug
                            int mod = 2;
                            // Tokens are grouped mod at a time into point text: PntList2D "10 20
                            // 30 40" gives "10 20" and "30 40", PntList3D "1 2 3 4 5 6" gives "1 2
                            // 3" and "4 5 6".
                            if (line.ItemElementName == ItemChoiceType.PntList3D)
                            {
                                mod = 3;
                            }
                            foreach (string coord in coords)
                            {
                                if (count == 0 || count == mod)
                                {
                                    count = 0;
                                    pointCoords = new PointType();
                                    pointCoords.pointGeometry = pointGeometryType.point;
                                    pointCoords.Text = new string[1];
                                    points.Add(pointCoords);
                                    pointCoords.Text[0] = coord;
                                }
                                else
                                {
                                    pointCoords.Text[0] = pointCoords.Text[0] + " " + coord;
                                }
                                count++;
                            }
                        }
                        if (points.Count > 0)
                        {
                            foreach (object point in points)
                            {
                                PointType pt = (PointType)point;
                                uint varTemp = GetOrStoreCgPoint(pt, CoordinateGeometry.PointType.LineTo, mcCoordGeom, ud);
                                // The end just stored becomes the start of the next DrawLine
                                // segment, number and coordinates both copied, so the chain stays
                                // connected.
                                PointD tempD = new PointD(mcCoordGeom.toD);
                                geometry.Add(mcCoordGeom);
                                mcCoordGeom = new CoordinateGeometry();
                                mcCoordGeom.Type = "DrawLine";
                                mcCoordGeom.from = varTemp;
                                mcCoordGeom.fromD = tempD;
                            }
                        }
                    }
                    GetOrStoreCgPoint(line.End, CoordinateGeometry.PointType.LineTo, mcCoordGeom, ud);
                    geometry.Add(mcCoordGeom);
                }
                else if (coordGeom.Items[i].GetType() == typeof(Curve))
                {
                    // An arc takes its rotation as text and its start, end and centre from Items,
                    // matched by index to ItemsElementName; other element kinds are skipped, and
                    // the arc is added only when ArcExists reports it complete.
                    CoordinateGeometry mcCoordGeom = new CoordinateGeometry(true);
                    Curve curve = (Curve)coordGeom.Items[i];
                    mcCoordGeom.ArcType = curve.rot.ToString();
                    if (curve.Items != null)
                    {
                        int count = 0;
                        foreach (object aitem in curve.Items)
                        {
                            if (curve.ItemsElementName[count] == ItemsChoiceType.Start)
                            {
                                GetOrStoreCgPoint((PointType)aitem, CoordinateGeometry.PointType.ArcFrom, mcCoordGeom, ud);
                            }
                            else if (curve.ItemsElementName[count] == ItemsChoiceType.End)
                            {
                                GetOrStoreCgPoint((PointType)aitem, CoordinateGeometry.PointType.ArcTo, mcCoordGeom, ud);
                            }
                            else if (curve.ItemsElementName[count] == ItemsChoiceType.Center)
                            {
                                GetOrStoreCgPoint((PointType)aitem, CoordinateGeometry.PointType.ArcCentre, mcCoordGeom, ud);
                            }
                            count++;
                        }
                        if (mcCoordGeom.ArcExists)
                        {
                            geometry.Add(mcCoordGeom);
                        }
                    }
                }
            }
            // The codes are built only from the items added by this call, so callers can append
            // the results of repeated calls on one list.
            if (geometry.Count == startCount)
            {
                return "";
            }
            else
            {
                StringBuilder pointCodes = new StringBuilder();
                for (int g = startCount; g < geometry.Count; g++)
                {
                    pointCodes.Append(((CoordinateGeometry)geometry[g]).PolylineCodeAsString);
                }
                return pointCodes.ToString();
            }
        }

        /// <summary>
        /// Get LandXML Surfaces data as MCsurfaceStore
        /// </summary>
        public ArrayList GetLxSurfacesData(string DefaultCode)
        {
            // One JaltaRa.Surface per LandXML Surface. Definition points are stored as MCD points
            // with the surface name as fallback code and duplicates not allowed, so a point at an
            // existing position reuses that number.
            ArrayList parcels = new ArrayList();
            bool coordsFound = false;
            Utility_Data ud = new Utility_Data(pgmset.GetFieldSettings, DefaultCode);
            if (lxData.Items != null)
            {
                foreach (object item in lxData.Items)
                {
                    if (item.GetType() == typeof(Surfaces))
                    {
                        Surfaces surfaces = (Surfaces)item;
                        if (surfaces.Surface != null)
                        {
                            for (int s = 0; s < surfaces.Surface.Length; s++) 
                            {
                                JaltaRa.Surface mcsurface = new JaltaRa.Surface();
                                mcsurface.Faces = new ArrayList();
                                mcsurface.Neighbours = new ArrayList();
                                mcsurface.FaceIndicies = new Dictionary<int,uint>();

                                mcsurface.Name = surfaces.Surface[s].name;

                                parcels.Add(mcsurface);
                                if(surfaces.Surface[s].Items!=null)
                                {
                                    for (int i = 0; i < surfaces.Surface[s].Items.Length; i++)
                                    {
                                        if(surfaces.Surface[s].Items[i].GetType()==typeof(Definition))
                                        {
                                            Definition definition = (Definition)surfaces.Surface[s].Items[i];
                                            mcsurface.Type = definition.surfType.ToString();
                                            // FaceIndicies maps each point's 1-based position in
                                            // Pnts to its point number, e.g. the third P maps 3 to
                                            // its number; ids written in the file are not read. A
                                            // second Definition restarts at 1 and existing keys
                                            // are kept.
                                            int count = 1;
                                            if(definition.Pnts != null)
                                            {
                                                foreach(P p in definition.Pnts)
                                                {
                                                    // coordsFound is shared across calls;
                                                    // GetLXPointTypeCoords resets it for each point with
                                                    // point geometry.
                                                    uint varTemp = storeCgPoint(p, false, ud, mcsurface.Name, ref coordsFound, null);
                                                    if (!mcsurface.FaceIndicies.ContainsKey(count))
                                                    {
                                                        mcsurface.FaceIndicies.Add(count, varTemp);
                                                    }
                                                    count++;
                                                }
                                            }
                                            if(definition.Faces != null)
                                            {
                                                foreach (Faces faces in definition.Faces)
                                                {
                                                    if (faces.F != null)
                                                    {
                                                        foreach (F triangle in faces.F)
                                                        {
                                                            //Faces
                                                            if (triangle.Text != null && triangle.Text.Length > 0)
                                                            {
                                                                // Face and neighbour text is kept as trimmed
                                                                // strings; blank entries are skipped, and only the
                                                                // first n value of a face is read.
                                                                string triangleText = triangle.Text[0];
                                                                if (!string.IsNullOrEmpty(triangleText) && !string.IsNullOrEmpty(triangleText.Trim()))
                                                                {
                                                                    mcsurface.Faces.Add(new Face(triangleText.Trim()));
                                                                }
                                                            }
                                                            //Neighbours
                                                            if (triangle.n != null && triangle.n.Length > 0)
                                                            {
                                                                string triangleNeighbour = triangle.n[0];
                                                                if (!string.IsNullOrEmpty(triangleNeighbour) && !string.IsNullOrEmpty(triangleNeighbour.Trim()))
                                                                {
                                                                    mcsurface.Neighbours.Add(new Face(triangleNeighbour.Trim()));
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return parcels;
        }

        #region ReadAndWriteXML

        public LandXML OpenLandXMLString(string data)
        {
            // lxData is cleared first, so a rejected string leaves no earlier document loaded.
            // Text without "<LandXML" returns null before any parsing, leaving unitManager as it
            // was.
            lxData = null;

            int versionNumber = 12;
            if (!string.IsNullOrEmpty(data))
            {
                if (!data.Contains("<LandXML"))
                {
                    return null;
                }

                // GetXMLVersion gives -1 when it cannot parse or recognise the text; any result
                // other than 12, -1 included, is treated as 1.0 and rewritten.
                versionNumber = GetXMLVersion(data, false);
                if (versionNumber != 12)
                {
                    string oldversion = "LandXML-1.0";
                    if (versionNumber == 11)
                    {
                        oldversion = "LandXML-1.1";
                    }
                    // Every "LandXML-1.0" or "LandXML-1.1" inside a line becomes "LandXML-1.2", so
                    // the namespace matches the 1.2 classes the serializer expects. read keeps
                    // Substring in range: a 20-character line and an 11-character version give
                    // read 10, so the last test reads characters 9 to 19.
                    int length = oldversion.Length;
                    StringBuilder sb = new StringBuilder();
                    using (StringReader sr = new StringReader(data))
                    {
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (line.Contains(oldversion))
                            {
                                int read = line.Length - length + 1;
                                int i = 0;
                                while (i < line.Length)
                                {
                                    if (i < read && line.Substring(i, length) == oldversion)
                                    {
                                        sb.Append("LandXML-1.2");
                                        i += length;
                                    }
                                    else
                                    {
                                        sb.Append(line[i]);
                                        i++;
                                    }
                                }
                            }
                            else
                            {
                                sb.Append(line);
                            }
                            // Lines are rejoined with Environment.NewLine, so line endings may
                            // differ from the input.
                            sb.AppendLine();
                        }
                    }

                    data = sb.ToString();
                }

                try
                {
                    lxData = ResourcesBase.ObjectXMLSerializer<LandXML>.LoadFromString(data);
                }
                catch (Exception e)
                {
                    // A deserialization failure shows the exception and continues with an empty
                    // LandXML, which still gets Initial and a unit manager.
                    Base.MessageBox.Show(e.ToString());
                    lxData = new LandXML();
                }
                lxData.Initial();
            }
            // unitManager comes from the loaded document and drives every later conversion.
            unitManager = lxData.GetUnitManager();
            return lxData;
        }

        /// <summary>
        /// Works like OpenLandXMLString for a file. A 1.0 or 1.1 file is copied line by line to a
        /// new temporary file from pgmset with the version text replaced, and that copy is
        /// deserialized; the original file is not changed.
        /// </summary>
        public LandXML OpenLandXML(string fileName)
        {
            lxData = null;

            int versionNumber = 12;
            string tempfile = fileName;
            if (File.Exists(fileName))
            {
                versionNumber = GetXMLVersion(fileName, true);
                if (versionNumber != 12)
                {
                    string oldversion = "LandXML-1.0";
                    if (versionNumber == 11)
                    {
                        oldversion = "LandXML-1.1";
                    }
                    int length = oldversion.Length;
                    tempfile = pgmset.GetNextTemporaryFile(".xml");
                    // The copy is written with StreamWriter's default UTF-8 encoding, whatever the
                    // source file used.
                    StreamWriter sw = new StreamWriter(tempfile);
                    using (StreamReader file = new StreamReader(fileName))
                    {
                        string line;
                        while ((line = file.ReadLine()) != null)
                        {
                            if (line.Contains(oldversion))
                            {
                                StringBuilder sb = new StringBuilder();
                                int read = line.Length - length + 1;
                                int i = 0;
                                while (i < line.Length)
                                {
                                    if (i < read && line.Substring(i, length) == oldversion)
                                    {
                                        sb.Append("LandXML-1.2");
                                        i += length;
                                    }
                                    else
                                    {
                                        sb.Append(line[i]);
                                        i++;
                                    }
                                }
                                line = sb.ToString();
                            }
                            sw.WriteLine(line);
                        }
                    }
                    sw.Close();
                    sw.Dispose();
                }
                try
                {
                    lxData = ResourcesBase.ObjectXMLSerializer<LandXML>.Load(tempfile, ResourcesBase.SerializedFormat.XML);
                }
                catch (Exception e)
                {
                    Base.MessageBox.Show(e.ToString());
                    lxData = new LandXML();
                }
                lxData.Initial();
            }
            unitManager = lxData.GetUnitManager();
            return lxData;
        }

        /// <summary>
        /// Loads the whole document, with XmlResolver null so external DTDs and entities are not
        /// fetched, and reads the version from the root element's namespace. Unreadable input, or a
        /// namespace naming none of 1.0, 1.1 and 1.2, shows a message and returns -1.
        /// </summary>
        int GetXMLVersion(string fileorstring, bool file)
        {
            int versionNumber = -1;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                if (file)
                {
                    doc.Load(fileorstring);
                }
                else
                {
                    doc.LoadXml(fileorstring);
                }
                string uri = doc.DocumentElement.NamespaceURI;
                if (string.IsNullOrEmpty(uri))
                {
                    // The placeholder text only feeds the error message below, since it matches no
                    // version.
                    uri = "Namespace string is empty!";
                }

                if (uri.Contains("LandXML-1.0"))
                {
                    versionNumber = 10;
                }
                else if (uri.Contains("LandXML-1.1"))
                {
                    versionNumber = 11;
                }
                else if (uri.Contains("LandXML-1.2"))
                {
                    versionNumber = 12;
                }
                else
                {
                    throw new Exception("The version or Namespace for this file is not valid LandXML: " + uri);
                }
                doc = null;
            }
            catch (Exception e)
            {
                Base.MessageBox.Show(e.ToString());
                return -1;
            }
            return versionNumber;
        }

        /// <summary>
        /// A read-only document asks before overwriting; declining or a failed save returns false,
        /// success returns true.
        /// </summary>
        public bool SaveLandXML(LandXML rt, string fileName)
        {
            if (rt.readOnly)
            {
                if (!Base.MessageBox.AskYesNo(" LandXML files are Read Only! Press Yes to overwrite."))
                {
                    return false;
                }
            }
            try
            {
                ResourcesBase.ObjectXMLSerializer<LandXML>.Save(rt, fileName, ResourcesBase.SerializedFormat.XML);
            }
            catch (Exception e)
            {
                Base.MessageBox.Show(e.ToString() + "LandXML Save has failed. Please save again or report the error.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// On failure the returned text is an error message rather than XML, so a non-empty result
        /// alone does not show that serialization worked.
        /// </summary>
        public string SaveLandXMLString(LandXML landxml)
        {
            string data = "";
            try
            {
                data = ResourcesBase.ObjectXMLSerializer<LandXML>.SaveToUTF8String(landxml);
            }
            catch (Exception e)
            {
                Base.MessageBox.Show(e.ToString() + "XML to clipboard. Please save again or report the error.");
                return "ObjectXMLSerializer - <File_MCD.LX.LandXML>.SaveToUTF8String(landxml) FAILED: " + e.Message;
            }
            return data;
        }

        #endregion
    }
}
