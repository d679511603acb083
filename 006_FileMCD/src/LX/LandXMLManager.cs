/*
 * Reads LandXML text from a file or a string and rewrites 1.0 and 1.1 namespaces to 1.2 so a
 * single serializer can load it. It then walks the loaded tree to write points into an MCD and to
 * build instrument setups, polylines, field notes and surfaces for callers. OpenLandXML or
 * OpenLandXMLString must run first, because they set both the document and the unit manager that
 * every distance, height and angle conversion reads. Point import shares three lookups across
 * calls (references to numbers, monuments, CgPoints), so GetLxMonuments has to run before points
 * are stored for monument types to replace codes. Parcel, alignment and plan-feature readers
 * resolve their vertices through the same point import, so those readers can also add points to
 * the MCD.
 */
using Base;
using File_MCD.ASCII;
using File_MCD.LX;
using ResourcesBase;
using CommonSettings;
using JaltaRa;
using JaltaRa.DataRecorder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    /// <summary>
    /// Holds one loaded LandXML tree together with the lookups built while importing it. The
    /// lookups persist across reader calls until Dispose, so later readers see references,
    /// monuments and CgPoints recorded by earlier ones.
    /// </summary>
    public class LandXMLManager : IDisposable
    {
        /// <summary>
        /// Supplies unit conversion from user units, field settings for Utility_Data, temporary
        /// file names, area formatting and the world null height used when a point has no height.
        /// </summary>
        private CurrentSettings pgmset;
        /// <summary>
        /// Target of point import. Stored points go into its MCpointlist, new numbers come from
        /// GetNextAvailablePointNo, and duplicate positions are looked up with FindMCPoint.
        /// </summary>
        private MCD mcd;
        /// <summary>
        /// Replaced on every open call. Every Get reader iterates its Items and picks elements by
        /// exact runtime type.
        /// </summary>
        private LandXML lxData;
        public JaltaRa.DataRecorder.InstrumentSetup mcTempSetup = new JaltaRa.DataRecorder.InstrumentSetup();
        /// <summary>
        /// Taken from the loaded document after each open. Its linear, height, angular and area
        /// units feed every ConvertDistanceFromUser and ConvertAngularFromUser call.
        /// </summary>
        private UnitManager unitManager;
        /// <summary>
        /// Maps a LandXML pntRef or point name to the point number it was stored under. An entry is
        /// added only when a point with coordinates is written, and an existing entry is never
        /// overwritten, so the first point stored under a reference keeps it.
        /// </summary>
        private Dictionary<string, uint> PointRefList;
        /// <summary>
        /// Monuments keyed by pntRef, filled by GetLxMonuments. A later monument with the same
        /// pntRef replaces an earlier one.
        /// </summary>
        private Dictionary<string, Monument> MonumentList;
        /// <summary>
        /// CgPoint elements keyed by their name, recorded by the three-argument storeCgPoint
        /// outside paste-tracker mode. A later point with the same name replaces an earlier one.
        /// </summary>
        private Dictionary<string, CgPoint> CgPointList;
        /// <summary>
        /// When true, storeCgPoint only gathers positions and returns before anything is written to
        /// the MCD or to PointRefList. GetLxCgPointsForPaste sets it, and nothing in this class
        /// clears it again.
        /// </summary>
        public bool PasteTrackerOnly;
        /// <summary>
        /// When true, the code of a written CgPoint is not rewritten from its control oID or its
        /// name.
        /// </summary>
        public bool PasteOnly;
        /// <summary>
        /// Plain list of PointD positions gathered during import. ClearVectors empties it in place
        /// rather than replacing it.
        /// </summary>
        private ArrayList PointDs;
        /// <summary>
        /// Offset added to the first two coordinate slots in GetLXCgPointCoords, X to slot 0 and Y
        /// to slot 1, but only once ApplyVector is set.
        /// </summary>
        private PointD VectorToApply;
        /// <summary>
        /// Set by SetVector. Nothing in this class resets it, so the offset keeps applying to every
        /// later coordinate parse on this instance.
        /// </summary>
        private bool ApplyVector;
        private PointD ScaleToApply;
        /// <summary>
        /// Maps the first argument of StoreNewPointKey to its second. SetNewPointKeys and
        /// GetNewPointFromNewKeys read it.
        /// </summary>
        private Dictionary<uint, uint> newPointKeys = new Dictionary<uint, uint>();
        public PointDuplicates pointDuplicateData = new PointDuplicates();
        /// <summary>
        /// The six Process flags default to true and are set together by SetProcessingParameters.
        /// This class only stores them and does not read them.
        /// </summary>
        public bool ProcessPoints = true;
        public bool ProcessSurveys = true;
        public bool ProcessPlanFeatures = true;
        public bool ProcessParcels = true;
        public bool ProcessAlignments = true;
        public bool ProcessSurfaces = true;

        public LandXMLManager(CurrentSettings set)
        {
            // Every constructor goes through Initial so the three lookups exist before any reader
            // runs.
            Initial(set);
        }

        public LandXMLManager(CurrentSettings set, bool pasteOnly)
        {
            Initial(set);
            // Initial runs first; paste-only mode is recorded after the lookups are created.
            PasteOnly = pasteOnly;
        }

        private void Initial(CurrentSettings set)
        {
            this.pgmset = set;
            // Capacity 100 is only an initial size. The dictionaries grow as needed.
            PointRefList = new Dictionary<string, uint>(100);
            MonumentList = new Dictionary<string, Monument>(100);
            CgPointList = new Dictionary<string, CgPoint>(100);
        }

        public void SetMcd(MCD data)
        {
            // Changing the target MCD also empties the gathered positions, so positions from an
            // earlier import are not mixed with the new one.
            mcd = data;
            ClearVectors();
        }

        public void ClearVectors()
        {
            // The existing list is kept and cleared, so any caller still holding the list returned
            // by GetLxCgPointsForPaste sees it emptied.
            if (PointDs != null)
            {
                PointDs.Clear();
            }
            else
            {
                PointDs = new ArrayList();
            }
        }

        public void SetVector(PointD vector)
        {
            // The flag is set together with the offset and stays set for the rest of this
            // instance's life.
            ApplyVector = true;
            VectorToApply = vector;
        }

        public void SetScale(PointD scale)
        {
            ScaleToApply = scale;
        }

        public MCD GetMcd()
        {
            return mcd;
        }

        public void SetProcessingParameters(AsciiManager ascii, bool touchVersion)
        {
            // With touchVersion every category is processed. Otherwise each flag comes from one
            // command value.
            if (touchVersion)
            {
                ProcessPoints = true;
                ProcessSurveys = true;
                ProcessPlanFeatures = true;
                ProcessParcels = true;
                ProcessAlignments = true;
                ProcessSurfaces = true;
            }
            else
            {
                // A flag is true only when GetCommand returns exactly "Y". Any other value,
                // including "y" or null, turns the category off.
                ProcessPoints = ascii.GetCommand("A10cb") == "Y";
                ProcessSurveys = ascii.GetCommand("A20cb") == "Y";
                ProcessPlanFeatures = ascii.GetCommand("A30cb") == "Y";
                ProcessParcels = ascii.GetCommand("A32cb") == "Y";
                ProcessAlignments = ascii.GetCommand("A34cb") == "Y";
                ProcessSurfaces = ascii.GetCommand("A40cb") == "Y";
            }
        }

        public void Dispose()
        {
            // Each lookup is cleared and then dropped. Readers that use these lookups would fail
            // with a null reference after Dispose, so the instance must not be reused.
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
            if (CgPointList!=null)
            {
                CgPointList.Clear();
                CgPointList = null;
            }
            if (PointDs!=null)
            {
                PointDs.Clear();
                PointDs = null;
            }
        }

        public void SetTargetPointDesc(Observation obs)
        {
            // The observation's target name is used as a CgPoint name. When no CgPoint was
            // recorded under that name, the description stays as it was.
            CgPoint cgp = GetCgPoint(obs.targetPointName);
            if (cgp != null)
            {
                obs.targetPointDesc = cgp.desc;
            }
        }

        /// <summary>
        /// Get CgPoint coordinates from LandXML file for pasting
        /// </summary>
        /// <param name="DefaultCode"></param>
        /// <returns></returns>
        public ArrayList GetLxCgPointsForPaste(string DefaultCode, bool toArray)
        {
            // Switches the instance into paste-tracker mode, so the following import only collects
            // positions into PointDs and writes nothing to the MCD.
            PasteTrackerOnly = true;
            ClearVectors();
            GetLxCgPoints(DefaultCode);

            // The same list instance held in PointDs is returned, so a later ClearVectors or
            // SetMcd call empties the caller's list too.
            return PointDs;
        }

        /// <summary>
        /// Stores the CgPoints from the Landxml File. 
        /// </summary>
        /// <param name="DefaultCode"></param>
        public void GetLxCgPoints(string DefaultCode)
        {
            // One Utility_Data instance is shared by all CgPoints groups. A code set by one group
            // therefore becomes the default for every group processed after it, not only for that
            // group's children.
            Utility_Data ud = new Utility_Data(pgmset.GetFieldSettings, DefaultCode);
            if (lxData.Items != null)
                foreach (object item2 in lxData.Items)
                {
                    // The exact-type test matches only CgPoints elements. Derived types or other
                    // top-level items are skipped.
                    if (item2.GetType() == typeof(File_MCD.LX.CgPoints))
                    {
                        CgPoints points = (CgPoints)item2;
                        storeCgPoints(points, ud);
                    }
                }
        }

        private void storeCgPoints(CgPoints points, Utility_Data ud)
        {
            // A group code replaces the shared default after trimming and uppercasing, so " fence
            // " becomes "FENCE". Groups without a code leave the default unchanged.
            if (!string.IsNullOrEmpty(points.code))
            {
                ud.DefaultCode = points.code.Trim().ToUpper();
            }
            if (points.CgPoint != null)
                foreach (File_MCD.LX.PointType point in points.CgPoint)
                {
                    if (point != null)
                    {
                        // Points listed in a CgPoints group are stored with duplicates allowed, so
                        // a point at the same position as an existing MCD point still gets its own
                        // entry.
                        storeCgPoint(point, true, ud);
                    }
                }
            if (points.CgPoints1 != null)
                foreach (File_MCD.LX.CgPoints points2 in points.CgPoints1)
                {
                    if (points2 != null)
                    {
                        // Nested groups are handled depth first with the same Utility_Data, so a
                        // child's code also stays in effect for the parent's later siblings.
                        storeCgPoints(points2, ud);
                    }
                }
        }

        private uint GetOrStoreCgPoint(File_MCD.LX.PointType point, CoordinateGeometry.PointType type, CoordinateGeometry mcCoordGeom, Utility_Data ud)
        {
            // Receives a position only in paste-tracker mode or from the MCD fallback below.
            // Otherwise it stays as constructed.
            PointD thisPoint = new PointD();
            bool coordsFound = false;
            // Vertices of lines, curves and parcels are stored with duplicates disallowed, so a
            // vertex whose position matches an existing MCD point reuses that point's number.
            uint ptno = storeCgPoint(point, false, ud, null, ref coordsFound, thisPoint);
            if (ptno != 0 && !coordsFound)
            {
                // When the element carried no coordinates but resolved to a number, the position
                // is copied from the MCD point with that number. If no such point exists, the
                // position stays unset.
                MCfilept MCpointdefault = mcd.GetFilePoint(ptno);
                if (MCpointdefault != null)
                {
                    thisPoint.Copy(MCpointdefault.GetPointD());
                }
            }
            // The geometry records the vertex role, the number and the position together. A
            // returned number of zero is recorded as it is.
            mcCoordGeom.SetData(type, ptno, thisPoint);
            return ptno;
        }

        /// <summary>
        /// Store a point from the LandXML structure
        /// </summary>
        /// <param name="point" > File_MCD.LX structure</param>
        private uint storeCgPoint(File_MCD.LX.PointType point, bool allowDuplicate, Utility_Data ud)
        {
            // Outside paste-tracker mode every CgPoint is kept by name, so GetCgPoint and
            // GetLxCgPointsAsText can reach it later. Plain PointType elements are not kept.
            if (!PasteTrackerOnly)
            {
                if (point is CgPoint) // Feed point with a Pnt type name and what it represents
                {
                    CgPoint cgp = (CgPoint)point;
                    if (CgPointList.ContainsKey(point.name))
                    {
                        CgPointList[point.name] = cgp;
                    }
                    else
                    {
                        CgPointList.Add(point.name, cgp);
                    }
                }
            }
            // A fresh coordsFound flag and no override code or output point are passed, so this
            // call returns only the resolved number.
            bool coordsFound = false;
            return storeCgPoint(point, allowDuplicate, ud, null, ref coordsFound, null);
        }

        /// <summary>
        /// Core point import. Names are matched first: a numeric name becomes the point number, and
        /// a non-numeric name already in PointRefList returns its stored number without importing
        /// again. When the name is not numeric, a new number is taken from the MCD. The point is only
        /// written when coordinates were parsed; otherwise the number comes from PointRefList or
        /// from the numeric pntRef. While PasteTrackerOnly is set, only coordinates are collected
        /// and nothing is written to the MCD.
        /// </summary>
        private uint storeCgPoint(File_MCD.LX.PointType point, bool allowDuplicate, Utility_Data ud, string overrideCode, ref bool coordsFound, PointD thisPoint)
        {
            // ptno comes from a numeric name or from the MCD. ptnopnt comes from a numeric pntRef
            // and is only used at the end, when nothing was written.
            uint ptno = 0;
            uint ptnopnt = 0;

            // Trimming works on local copies, so the element's own fields keep their original
            // text.
            string pntRef = point.pntRef;
            string name = point.name;
            string code = point.code;
            string desc = point.desc;
            double temp = 0.0;
            bool useCode = true;

            // Trim all
            if (!string.IsNullOrEmpty(pntRef))
            {
                pntRef = pntRef.Trim();
            }
            if (!string.IsNullOrEmpty(name))
            {
                name = name.Trim();
            }
            if (!string.IsNullOrEmpty(code))
            {
                code = code.Trim();
            }
            if (!string.IsNullOrEmpty(point.desc))
            {
                desc = point.desc.Trim();
            }

            // Description and code are merged. Code "FENCE" with description "post" gives "FENCE
            // post". Code "Tree" with description "TREE" keeps "Tree" because the comparison
            // ignores case. An empty code takes the description.
            if (!string.IsNullOrEmpty(desc))
            {
                if (string.IsNullOrEmpty(code))
                {
                    code = desc;
                }
                else
                {
                    if (code.ToLower() != desc.ToLower())
                    {
                        code = code + " " + desc;
                    }
                }
            }
            // Name and reference stand in for each other, so when either one is present both are
            // set for the lookups below.
            if (string.IsNullOrEmpty(name))
            {
                name = pntRef;
            }
            else if (string.IsNullOrEmpty(pntRef))
            {
                pntRef = name;
            }

            double[] xyz = new double[3];

            // A numeric reference is truncated to a point number, so "45.9" gives 45.
            if (double.TryParse(pntRef, out temp))
            {
                ptnopnt = (uint)temp;
            }

            // A numeric name always sets the number, even if the reference is already mapped. A
            // non-numeric name whose reference is already mapped returns the mapped number at
            // once, and this element's coordinates are not stored.
            if (double.TryParse(name, out temp))//Test for fortan ptno key
            {
                ptno = (uint)temp;// MCdataSet scans for all available points using GetNextAvailablePointNo, and avoids 0.
            }
            else if (!string.IsNullOrEmpty(pntRef) && PointRefList.ContainsKey(pntRef))
            {
                return PointRefList[pntRef];
            }


            // A new number is taken from the MCD only when the name did not supply one.
            if (ptno == 0)
            {
                // When no MCD has been set and the name is not numeric, ptno stays 0.
                if (mcd != null)
                {
                    ptno = mcd.GetNextAvailablePointNo();
                }
            }

            // A missing code falls back to the override code (GetLxSurfacesData passes the surface
            // name) or else to the current default code. useCode becomes false to record that the
            // code did not come from the file.
            if (string.IsNullOrEmpty(code))
            {
                if (!string.IsNullOrEmpty(overrideCode))
                {
                    code = overrideCode;
                }
                else
                {
                    code = ud.DefaultCode;
                }
                useCode = false;
            }

            bool HeightSet = false;

            // Only point geometry has its text parsed. For any other geometry xyz stays at zero,
            // and coordsFound keeps whatever value the caller passed in.
            if (point.pointGeometry == pointGeometryType.point)
            {
                HeightSet = GetLXPointTypeCoords(ref xyz, point.Text, ref coordsFound);
            }

            // Paste-tracker mode stops here. A caller-supplied PointD receives the position when
            // coordinates were found. Otherwise the position is appended to PointDs, which gives
            // (0, 0) when nothing was parsed.
            if (PasteTrackerOnly && PointDs != null)
            {
                if ((thisPoint != null) && (coordsFound))
                {
                    thisPoint.Copy(xyz[0], xyz[1]);
                }
                else
                {
                    PointDs.Add(new PointD(xyz[0], xyz[1]));
                }
                return ptno;
            }

            bool notDuplicate = coordsFound;

            // When duplicates are disallowed, a positive id from FindMCPoint for the same northing
            // and easting is returned in place of a new point. PointRefList is not updated in that
            // case.
            if (!allowDuplicate && coordsFound && mcd != null)
            {
                uint id = mcd.FindMCPoint(xyz[0], xyz[1]);
                if (id > 0)
                {
                    return id;
                }
            }

            // A point reaching this block had coordinates and matched no existing MCD point, so it
            // is written.
            if (notDuplicate & coordsFound)
            {
                if (!PasteOnly)
                {
                    // A control point with an oID gets code "SSM " plus the oID, so oID "204"
                    // gives "SSM 204". Otherwise the name is used only if the code is still empty,
                    // which happens only when the default code was empty too.
                    if (point is CgPoint)
                    {
                        bool pointNameSet = !string.IsNullOrEmpty(point.name);
                        CgPoint cgp = (CgPoint)point;
                        bool oidnameSet = !string.IsNullOrEmpty(cgp.oID);
                        if (cgp.pntSurv == survPntType.control && oidnameSet)
                        {
                            code = "SSM " + cgp.oID;
                        }
                        else if (pointNameSet && string.IsNullOrEmpty(code))
                        {
                            code = point.name;
                        }
                    }
                }

                // Positions that are written are also added to PointDs when the list exists. This
                // lets SetMcd-based imports gather their positions as well.
                if (PointDs != null)
                {
                    PointDs.Add(new PointD(xyz[0], xyz[1]));
                }

                // The height is narrowed to float. HeightSet tells whether the third value was
                // present or whether the world null height stands in.
                MCfilept mc = MCfilept.CreateMCfilept(mcd.IsUndoRedo, xyz[0], xyz[1], (float)xyz[2], HeightSet, 0, code);

                // A monument is applied only when the point's code equals the monument's pntRef,
                // ignoring case, which is what happens when the code came from the reference
                // itself. The monument type then becomes the code, except for "Occupation", which
                // falls back to the default code.
                if (!string.IsNullOrEmpty(pntRef) && MonumentList.ContainsKey(pntRef))
                {
                    Monument mon = MonumentList[pntRef];
                    if (string.Compare(mon.pntRef, mc.code, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (mon.type != "Occupation")
                        {
                            mc.code = mon.type;
                            mc.CodeSet = true;
                        }
                        else
                        {
                            mc.code = ud.DefaultCode;
                        }
                    }
                }
                else
                {
                    // Without a monument, a code that only repeats the reference is replaced by
                    // the default code. For example, pntRef "P12" with code "p12" ends with the
                    // default code.
                    if (string.Compare(pntRef, mc.code, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        mc.code = ud.DefaultCode;
                    }

                    mc.CodeSet = useCode; // If override default need to set CodeSet.
                }
                mc.ptno = ptno;
                mc.HeightSet = HeightSet;
                // A number already in the point list is overwritten. A numeric name can therefore
                // replace an existing MCD point that has the same number.
                if (mcd.MCpointlist.ContainsKey(ptno))
                {
                    mcd.MCpointlist[ptno] = mc;
                }
                else
                {
                    mcd.MCpointlist.Add(ptno, mc);
                }
            }

            // Reference bookkeeping after the write. A written point maps its reference if it is
            // not yet mapped. An unwritten point takes the mapped number, or else the numeric
            // reference when the name is not numeric. For example, pntRef "45", name "ABC" and no
            // coordinates returns 45, discarding the number taken from the MCD.
            if (!string.IsNullOrEmpty(point.pntRef))
            {
                if (notDuplicate & coordsFound)
                {
                    if (!PointRefList.ContainsKey(point.pntRef))
                    {
                        PointRefList[point.pntRef] = ptno;
                    }
                }
                else if (PointRefList.ContainsKey(point.pntRef))
                {
                    ptno = PointRefList[point.pntRef];
                }
                else if (ptnopnt != 0 && !double.TryParse(name, out temp)) // No point or coords, use the PntRef number
                {
                    ptno = ptnopnt;
                }
            }
            else if (!string.IsNullOrEmpty(point.name))
            {
                // Points without a reference are mapped by name, and only when they were written.
                if (notDuplicate & coordsFound)
                {
                    if (!PointRefList.ContainsKey(point.name))
                    {
                        PointRefList[point.name] = ptno;
                    }
                }
            }

            return ptno;
        }

        public CgPoint GetCgPoint(string ptno)
        {
            // Null, empty and unknown names all give null.
            if (!string.IsNullOrEmpty(ptno))
            {
                if (CgPointList.ContainsKey(ptno))
                {
                    return CgPointList[ptno];
                }
            }
            return null;
        }

        public CgPoint GetCgPoint(uint ptno)
        {
            // The number is turned into its plain decimal text, so 7 finds a CgPoint named "7" but
            // not one named "007".
            return GetCgPoint(ptno.ToString());
        }

        public bool IsPointInCgPoints(string name)
        {
            // True only for references and names of points that were written with coordinates
            // during this instance's imports.
            return PointRefList.ContainsKey(name);
        }

        /// <summary>
        /// Coords value order is N E Z
        /// </summary>
        /// <param name="coords"></param>
        /// <param name="datain"></param>
        /// <param name="coordsFound"></param>
        /// <returns>True if height found</returns>
        public bool GetLXPointTypeCoords(ref double[] coords, string[] datain, ref bool coordsFound)
        {
            // Only the first text entry is parsed. When it is missing or only whitespace,
            // coordsFound is false, the coordinates stay as passed in, and false is returned.
            bool heightSet = false;
            coordsFound = false;
            if (datain != null && datain.Length > 0)
            {
                string data = datain[0].Trim();
                if (data.Length > 0)
                {
                    heightSet = GetLXCgPointCoords(ref coords, data);
                    coordsFound = true;
                }

            }
            return heightSet;
        }

        /// <summary>
        /// Coords value order is N E Z
        /// </summary>
        /// <param name="coords"></param>
        /// <param name="data"></param>
        /// <returns>True if height found</returns>
        public bool GetLXCgPointCoords(ref double[] coords, string data)
        {
            // The returned flag is true only when a third number was parsed.
            bool heightSet = false;
            double temp = 0.0;
            // All slots are zeroed first, so values left from a reused buffer never leak into a
            // point with fewer values.
            for (int i = 0; i < coords.Length; i++)
            {
                coords[i] = 0.0;
            }
            // Values may be separated by spaces or commas.
            string[] points = StringTools.StringToCleanStringArray(data, new char[]{' ',','});
            int j = 0;
            foreach (string value in points)
            {
                // Tokens that are not numbers are skipped without using a slot, and values after
                // the third are ignored. "100 x 200" therefore fills slots 0 and 1 with 100 and
                // 200.
                if(j < coords.Length)
                {
                    if (double.TryParse(value, out temp))
                    {
                        coords[j] = temp;
                        if (j == 2)
                        {
                            heightSet = true;
                        }
                        j++;
                    }
                }
            }

            // For geographics, N,E (lat,long)
            double northing = pgmset.ConvertDistanceFromUser(coords[1], unitManager.unitsLinear);
            // The first two parsed values change places here. Input "100 200 5" leaves 200 in slot
            // 0 and 100 in slot 1, both converted with the linear unit, with the vector offset
            // then added to each.
            double easting = pgmset.ConvertDistanceFromUser(coords[0], unitManager.unitsLinear);

            // Apply the vector if one is set
            if (ApplyVector)
            {
                coords[0] = northing + VectorToApply.X;
                coords[1] = easting + VectorToApply.Y;
            }
            else
            {
                coords[0] = northing;
                coords[1] = easting;
            }
            if (heightSet)
            {
                // A parsed height is converted with the height unit. Without one, the world null
                // height marks it as absent.
                coords[2] = pgmset.ConvertDistanceFromUser(coords[2], unitManager.unitsHeight);
            }
            else
            {
                coords[2] = pgmset.NULLHeightWorld;
            }
            return heightSet;
        }

        public void GetLxMonuments(string DefaultCode)
        {
            try
            {
                // Utility_Data is built here, but monuments are stored without using it. Each
                // monument's name is rewritten in place on the element before it is stored.
                Utility_Data ud = new Utility_Data(pgmset.GetFieldSettings, DefaultCode);
                if (lxData.Items != null)
                    foreach (object item2 in lxData.Items)
                    {
                        if (item2.GetType() == typeof(File_MCD.LX.Monuments))
                        {
                            Monuments points = (Monuments)item2;
                            if (points.Monument != null)
                            {
                                foreach (Monument mon in points.Monument)
                                {
                                    mon.name = CStools.RemoveOIDFromLandXMLParcelName(mon.name);

                                    // Monuments are keyed by pntRef, and a later one with the same
                                    // pntRef replaces the earlier one.
                                    if (MonumentList.ContainsKey(mon.pntRef))
                                    {
                                        MonumentList[mon.pntRef] = mon;
                                    }
                                    else
                                    {
                                        MonumentList.Add(mon.pntRef, mon);
                                    }
                                }
                            }
                        }
                    }
            }
            catch(Exception ex)
            {
                // Any failure is reported in a message box and stops reading, so monuments after
                // the failing element are not stored.
                MessageBox.Show("ERROR at GetMonuments: " + ex.Message);
            }
        }

        /// <summary>
        /// Get XML text for monuments.
        /// </summary>
        public Dictionary<string, string> GetLxMonumentsAsText()
        {
            // Each entry is keyed by the monument's own pntRef and holds its XML fragment.
            Dictionary<string, string> dtosb = new Dictionary<string, string>();
            foreach (string key in MonumentList.Keys)
            {
                Monument mon = MonumentList[key];
                if (mon != null)
                {
                    dtosb.Add(mon.pntRef, GetXMLString(mon));
                }
            }
            return dtosb;
        }

        public Dictionary<string, uint> GetLxMonumentsTextKeys()
        {
            // Only monuments whose pntRef was mapped to a point number during point import are
            // included, so point import must run first.
            Dictionary<string, uint> dto = new Dictionary<string, uint>();
            foreach (string key in MonumentList.Keys)
            {
                Monument mon = MonumentList[key];
                if (mon != null && !(string.IsNullOrEmpty(mon.pntRef)))
                {
                    if (PointRefList.ContainsKey(mon.pntRef))
                        dto.Add(mon.pntRef, PointRefList[mon.pntRef]);
                }
            }
            return dto;
        }

        /// <summary>
        /// Get XML text for Cg points
        /// </summary>
        public Dictionary<string, string> GetLxCgPointsAsText()
        {
            // Returns one XML fragment per recorded CgPoint, keyed by name.
            Dictionary<string, string> dtosb = new Dictionary<string, string>();
            foreach (string key in CgPointList.Keys)
            {
                CgPoint cgp = CgPointList[key];
                if (cgp != null)
                {
                    // The stored CgPoint loses its coordinate text permanently so the fragment
                    // carries attributes only. Run this after any import that still needs those
                    // coordinates.
                    cgp.Text = null;
                    dtosb.Add(cgp.name, GetXMLString(cgp));
                }
            }
            return dtosb;
        }

        public Dictionary<string, uint> GetLxCgPointsTextKeys()
        {
            // Only CgPoints whose name was mapped to a point number during import are included.
            Dictionary<string, uint> dto = new Dictionary<string, uint>();
            foreach (string key in CgPointList.Keys)
            {
                CgPoint cgp = CgPointList[key];
                if (cgp != null && !(string.IsNullOrEmpty(cgp.name)))
                {
                    if (PointRefList.ContainsKey(cgp.name))
                        dto.Add(cgp.name, PointRefList[cgp.name]);
                }
            }
            return dto;
        }

        public string GetXMLString(object item)
        {
            // A serializer is created for the runtime type of each item, so any serializable
            // element can be turned into a fragment.
            XmlSerializer xmlSerializer = new XmlSerializer(item.GetType());
            StringWriter stringWriter = new StringWriter();
            XmlWriter writer = XmlWriter.Create(stringWriter, GetXmlWriterSettings());
            xmlSerializer.Serialize(writer, item);
            string result = stringWriter.ToString();
            // The raw serializer output is passed through CleanXMLFragment before it is returned.
            result = CStools.CleanXMLFragment(result);
            stringWriter.Close();
            return result;
        }

        public static XmlWriterSettings GetXmlWriterSettings()
        {
            // Auto conformance lets a single element be written without a full document.
            // CloseOutput closes the underlying writer when the XML writer is closed.
            return new XmlWriterSettings
            {
                OmitXmlDeclaration = true, // Gets rid of <xml ... > first line of file
                ConformanceLevel = ConformanceLevel.Auto,
                CloseOutput = true,
            };
        }

        /// <summary>
        /// Store the changed key for the new point
        /// </summary>
        /// <param name="newPtno"></param>
        /// <param name="ptno"></param>
        public void StoreNewPointKey(uint newPtno, uint ptno)
        {
            // Equal pairs are ignored, and the first mapping for a number wins.
            // StoreNewPointKey(5, 3) followed by StoreNewPointKey(5, 4) keeps 5 mapped to 3.
            if ((newPtno != ptno) & !(newPointKeys.ContainsKey(newPtno)))
            {
                newPointKeys.Add(newPtno, ptno);
            }
        }

        /// <summary>
        /// Replace the point numbers by their changed keys
        /// </summary>
        /// <param name="ptnos"></param>
        public void SetNewPointKeys(uint[] ptnos)
        {
            // The array is changed in place with one lookup per entry. With mappings 5 to 3 and 3
            // to 2, the value 5 becomes 3, not 2.
            for (int i = 0; i < ptnos.Length; i++)
            {
                if (newPointKeys.ContainsKey(ptnos[i]))
                {
                    ptnos[i] = newPointKeys[ptnos[i]];
                }
            }
        }

        /// <summary>
        /// Get the changed key for the point
        /// </summary>
        /// <param name="pointvar"></param>
        public uint GetNewPointFromNewKeys(uint pointvar)
        {
            // Numbers without a mapping are returned unchanged.
            if (newPointKeys.ContainsKey(pointvar))
            {
                return newPointKeys[pointvar];
            }
            return pointvar;
        }

        /// <summary>
        /// Open GPS data and instrument setups with their observations
        /// </summary>
        /// <param name="DefaultCode"></param>
        public ArrayList GetLxSurveyData(string DefaultCode)
        {
            // One InstrumentSetup is added per GPS position and per instrument setup, in document
            // order. Each setup is added to the list before it is filled.
            ArrayList surveyItems = new ArrayList();
            // This single buffer is reused for every coordinate parse in the survey.
            // GetLXCgPointCoords zeroes it on each call.
            double[] csmeas_radians3d = new double[3];

            if (lxData.Items != null)
                foreach (object item2 in lxData.Items)
                {
                    if (item2.GetType() == typeof(File_MCD.LX.Survey))
                    {
                        Survey lxsrv = (Survey)item2;
                        if (lxsrv.Items != null)
                            foreach (object item3 in lxsrv.Items)
                            {
                                if (item3.GetType() == typeof(File_MCD.LX.GPSPosition))
                                {
                                    GPSPosition lxgps = (GPSPosition)item3;
                                    // A GPS position becomes its own setup flagged as GPS, holding
                                    // exactly one GPS_Position observation.
                                    Observation mcgpsObservation = new Observation(ObservationType.GPS_Position);
                                    JaltaRa.DataRecorder.InstrumentSetup mcsetup = new JaltaRa.DataRecorder.InstrumentSetup();
                                    mcsetup.IsGPSData = true;
                                    surveyItems.Add(mcsetup);
                                    mcsetup.rawObservations.Add(mcgpsObservation);

                                    // Get Target Code
                                    if (lxgps.Items != null)
                                    {
                                        foreach (object itemgps in lxgps.Items)
                                        {
                                            if (itemgps.GetType() == typeof(File_MCD.LX.Feature))
                                            {
                                                // The GPS target description is passed as the
                                                // fallback suffix. When several features give a
                                                // code, the last non-empty one wins.
                                                string code = GetTargetPointCodeFromFeature((Feature)itemgps, lxgps.TargetPoint.desc);
                                                if (!string.IsNullOrEmpty(code))
                                                {
                                                    mcgpsObservation.targetPointCode = code;
                                                }
                                            }
                                        }
                                    }
                                    // Check GPS quality level 1
                                    if (lxgps.GPSQCInfoLevel1.GPSSolnType != GPSSolutionTypeEnum.Fixed &&
                                        lxgps.GPSQCInfoLevel1.GPSSolnType != GPSSolutionTypeEnum.Code)
                                    {
                                        mcgpsObservation.targetPointCode = mcgpsObservation.targetPointCode + " " +
                                                                           lxgps.GPSQCInfoLevel1.GPSSolnType.ToString();
                                    }
                                    string[] temp = lxgps.TargetPoint.Text;
                                    if (temp != null && temp.Length > 0)
                                    {
                                        // GPS coordinates go through the same conversion, value
                                        // swap and vector offset as CgPoints.
                                        bool heightSet = GetLXCgPointCoords(ref csmeas_radians3d, temp[0]);
                                        mcsetup.SetCoordinates(csmeas_radians3d, heightSet);
                                        mcsetup.pointName = lxgps.TargetPoint.name;
                                        // The observation copies the setup's e, n and h after
                                        // SetCoordinates, and the world null height marks a
                                        // missing height.
                                        mcgpsObservation.SetCoordinates(mcsetup.e, mcsetup.n, mcsetup.h, heightSet, pgmset.NULLHeightWorld);
                                        mcgpsObservation.targetPointName = lxgps.TargetPoint.name;
                                    }
                                }
                                else
                                    if (item3.GetType() == typeof(File_MCD.LX.InstrumentSetup))
                                    {
                                        InstrumentSetup lxsetup = (InstrumentSetup)item3;
                                        JaltaRa.DataRecorder.InstrumentSetup mcsetup = new JaltaRa.DataRecorder.InstrumentSetup();
                                        surveyItems.Add(mcsetup);
                                        // The setup's id and station name come first. Height and
                                        // angles are then converted from the file's units.
                                        mcsetup.SetFrom(lxsetup.id, lxsetup.stationName);
                                        mcsetup.instrumentHeight = (float)pgmset.ConvertDistanceFromUser(lxsetup.instrumentHeight, unitManager.unitsHeight);
                                        mcsetup.azimuth = pgmset.ConvertAngularFromUser(lxsetup.orientationAzimuth, unitManager.unitsAngular);
                                        mcsetup.circle = pgmset.ConvertAngularFromUser(lxsetup.circleAzimuth, unitManager.unitsAngular);
                                        // Orientation starts from the setup's own azimuth
                                        // attributes with swing set. A Backsight item below
                                        // replaces both angles and clears swing.
                                        mcsetup.SetSwing(true);
                                        // Feature
                                        if (lxsetup.Items != null)
                                        {
                                            foreach (object item in lxsetup.Items)
                                            {
                                                if (item.GetType() == typeof(File_MCD.LX.Backsight))
                                                {
                                                    Backsight bs = (Backsight)item;
                                                    mcsetup.azimuth = pgmset.ConvertAngularFromUser(bs.azimuth, unitManager.unitsAngular);
                                                    mcsetup.circle = pgmset.ConvertAngularFromUser(bs.circle, unitManager.unitsAngular);
                                                    mcsetup.SetSwing(false);
                                                    if (bs.BacksightPoint != null)
                                                    {
                                                        // The backsight name comes only from the backsight
                                                        // point's pntRef, and only when a backsight point is
                                                        // present.
                                                        mcsetup.backsightName = bs.BacksightPoint.pntRef;
                                                    }
                                                }
                                                else if (item.GetType() == typeof(File_MCD.LX.Feature))
                                                {
                                                    Feature fd = (Feature)item;
                                                    if (!string.IsNullOrEmpty(fd.code))
                                                    {
                                                        // A feature code sets the setup's point code. A
                                                        // later station point item can still override it.
                                                        mcsetup.pointCode = fd.code;
                                                    }
                                                }
                                                else
                                                    if (item.GetType() == typeof(File_MCD.LX.PointType))
                                                    {
                                                        PointType backsavg = (PointType)item;
                                                        // For the station point, pntRef takes priority over
                                                        // name, and an empty code falls back to the resolved
                                                        // name.
                                                        if (!string.IsNullOrEmpty(backsavg.pntRef))
                                                        {
                                                            mcsetup.pointName = backsavg.pntRef;
                                                        }
                                                        else if (!string.IsNullOrEmpty(backsavg.name))
                                                        {
                                                            mcsetup.pointName = backsavg.name;
                                                        }
                                                        mcsetup.pointCode = backsavg.code;
                                                        mcsetup.pointDesc = backsavg.desc;
                                                        if (string.IsNullOrEmpty(mcsetup.pointCode))
                                                        {
                                                            mcsetup.pointCode = mcsetup.pointName;
                                                        }
                                                        string[] temp = backsavg.Text;
                                                        if (temp != null && temp.Length > 0)
                                                        {
                                                            // When the station point has coordinates, they
                                                            // become the setup's position, and an observation
                                                            // carrying that position, code, name and description
                                                            // is added ahead of the raw observations.
                                                            bool heightSet = GetLXCgPointCoords(ref csmeas_radians3d, temp[0]);
                                                            mcsetup.SetCoordinates(csmeas_radians3d, heightSet);

                                                            JaltaRa.DataRecorder.Observation mcbacksavg = new JaltaRa.DataRecorder.Observation();
                                                            // Backsight observation
                                                            mcsetup.rawObservations.Add(mcbacksavg);
                                                            mcbacksavg.SetCoordinates(mcsetup.e, mcsetup.n, mcsetup.h);
                                                            mcbacksavg.targetPointCode = mcsetup.pointCode;
                                                            mcbacksavg.targetPointName = mcsetup.pointName;
                                                            mcbacksavg.targetPointDesc = mcsetup.pointDesc;
                                                        }
                                                    }
                                            }
                                        }
                                        // Called once the first pass has set names, codes and
                                        // backsight, and before any raw observation is read.
                                        mcsetup.SetFromTo();
                                        if (lxsetup.Items != null)
                                            // Get Observations
                                            foreach (object item in lxsetup.Items)
                                            {
                                                // The second pass over the same items reads only raw
                                                // observations, in document order.
                                                if (item.GetType() == typeof(File_MCD.LX.RawObservation))
                                                {
                                                    RawObservation lxobs = (RawObservation)item;
                                                    JaltaRa.DataRecorder.Observation mcobs = new JaltaRa.DataRecorder.Observation(ObservationType.Normal);
                                                    mcsetup.rawObservations.Add(mcobs);

                                                    // Purpose is stored as the name of its enum value.
                                                    mcobs.purpose = lxobs.purpose.ToString();
                                                    mcobs.setupID = lxobs.setupID;
                                                    mcobs.prismht = pgmset.ConvertDistanceFromUser(lxobs.targetHeight, unitManager.unitsHeight);
                                                    if (lxobs.TargetPoint != null)
                                                    {
                                                        mcobs.targetPointCode = lxobs.TargetPoint.code;
                                                        mcobs.targetPointName = lxobs.TargetPoint.name;
                                                        mcobs.targetPointDesc = lxobs.TargetPoint.desc;
                                                        // A target pntRef replaces the target name, so
                                                        // references win over names.
                                                        if (!string.IsNullOrEmpty(lxobs.TargetPoint.pntRef))
                                                        {
                                                            mcobs.targetPointName = lxobs.TargetPoint.pntRef;
                                                        }
                                                    }
                                                    if (lxobs.OffsetVals != null)
                                                    {
                                                        // Each offset is copied only when the file flags it
                                                        // as specified. Unflagged offsets keep the
                                                        // observation's defaults.
                                                        if (lxobs.OffsetVals.offsetInOutSpecified)
                                                        {
                                                            mcobs.offsetInOut = pgmset.ConvertDistanceFromUser(lxobs.OffsetVals.offsetInOut, unitManager.unitsLinear);
                                                        }
                                                        if (lxobs.OffsetVals.offsetLeftRightSpecified)
                                                        {
                                                            mcobs.offsetLeftRight = pgmset.ConvertDistanceFromUser(lxobs.OffsetVals.offsetLeftRight, unitManager.unitsLinear);
                                                        }
                                                        if (lxobs.OffsetVals.offsetUpDownSpecified)
                                                        {
                                                            mcobs.offsetUpDown = pgmset.ConvertDistanceFromUser(lxobs.OffsetVals.offsetUpDown, unitManager.unitsLinear);
                                                        }
                                                    }
                                                    // Horizontal angle, zenith and slope distance make a
                                                    // RAW observation. Failing that, horizontal angle,
                                                    // horizontal distance and vertical distance make
                                                    // RAW_Hd_Vd. An observation with only an angle and a
                                                    // slope distance stays Normal and gets no
                                                    // measurements.
                                                    if (lxobs.horizAngleSpecified && lxobs.zenithAngleSpecified && lxobs.slopeDistanceSpecified)
                                                    {
                                                        mcobs.ObservationType = ObservationType.RAW;
                                                        mcobs.ha = pgmset.ConvertAngularFromUser(lxobs.horizAngle, unitManager.unitsAngular);
                                                        mcobs.va = pgmset.ConvertAngularFromUser(lxobs.zenithAngle, unitManager.unitsAngular);
                                                        mcobs.sd = pgmset.ConvertDistanceFromUser(lxobs.slopeDistance, unitManager.unitsLinear);
                                                    }
                                                    else if (lxobs.horizAngleSpecified && lxobs.horizDistanceSpecified && lxobs.vertDistanceSpecified)
                                                    {
                                                        mcobs.ObservationType = ObservationType.RAW_Hd_Vd;
                                                        mcobs.ha = pgmset.ConvertAngularFromUser(lxobs.horizAngle, unitManager.unitsAngular);
                                                        mcobs.hd = pgmset.ConvertDistanceFromUser(lxobs.horizDistance, unitManager.unitsLinear);
                                                        mcobs.vd = pgmset.ConvertDistanceFromUser(lxobs.vertDistance, unitManager.unitsLinear);
                                                    }
                                                    // Feature code name 
                                                    if (lxobs.Items != null)
                                                    {
                                                        foreach (object item4 in lxobs.Items)
                                                        {
                                                            if (item4.GetType() == typeof(File_MCD.LX.Feature))
                                                            {
                                                                Feature fd = (Feature)item4;
                                                                // The current target code is passed as the suffix,
                                                                // so a feature named "KERB" without a string value
                                                                // turns code "A" into "KERB/A".
                                                                string code = GetTargetPointCodeFromFeature2(fd, mcobs.targetPointCode);
                                                                if (!string.IsNullOrEmpty(code))
                                                                {
                                                                    mcobs.targetPointCode = code;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // An observation still without a code uses its
                                                    // target name as the code.
                                                    if (string.IsNullOrEmpty(mcobs.targetPointCode))
                                                    {
                                                        mcobs.targetPointCode = mcobs.targetPointName;
                                                    }
                                                }
                                            }
                                    }
                            }
                    }
                }
            return surveyItems;
        }
        public ArrayList GetLxAlignmentData(string DefaultCode)
        {
            // Returns one polyline per alignment, nested alignments included. Resolving their
            // vertices can add points to the MCD.
            ArrayList Polylines = new ArrayList();
            Utility_Data ud = new Utility_Data(pgmset.GetFieldSettings, DefaultCode);
            if (lxData.Items != null)
                foreach (object item2 in lxData.Items)
                {
                    if (item2.GetType() == typeof(File_MCD.LX.Alignments))
                    {
                        Alignments lxAlignments = (File_MCD.LX.Alignments)item2;
                        if (lxAlignments.Alignment != null)
                            for (int i = 0; i < lxAlignments.Alignment.Length; i++)
                            {
                                // All alignments share one Utility_Data, so they use the same
                                // default code.
                                StoreLxAlignment(lxAlignments.Alignment[i], Polylines, ud);
                            }
                    }
                }
            return Polylines;
        }

        public ArrayList GetLxParcelsData(string DefaultCode)
        {
            // Returns one polyline per parcel, with each parent placed before its sub parcels.
            // Resolving their vertices can add points to the MCD.
            ArrayList Polylines = new ArrayList();
            Utility_Data ud = new Utility_Data(pgmset.GetFieldSettings, DefaultCode);
            if (lxData.Items != null)
                foreach (object item2 in lxData.Items)
                {
                    if (item2.GetType() == typeof(File_MCD.LX.Parcels))
                    {
                        Parcels lxParcels = (File_MCD.LX.Parcels)item2;
                        if (lxParcels.Parcel != null)
                            for (int i = 0; i < lxParcels.Parcel.Length; i++)
                            {
                                StoreLxParcel(lxParcels.Parcel[i], Polylines, ud);
                            }
                    }
                }
            return Polylines;
        }

        public ArrayList GetLxPlanFeaturesData(string DefaultCode)
        {
            // The result mixes types: an optional layer feature for each group, field notes for
            // text and image features, and polylines for everything else.
            ArrayList Polylines = new ArrayList();
            Utility_Data ud = new Utility_Data(pgmset.GetFieldSettings, DefaultCode);
            if (lxData.Items != null)
                foreach (object item2 in lxData.Items)
                {
                    if (item2.GetType() == typeof(File_MCD.LX.PlanFeatures))
                    {
                        PlanFeatures lxPlanFeatures = (File_MCD.LX.PlanFeatures)item2;
                        if (lxPlanFeatures.PlanFeature != null)
                        {
                            // A layer definition, when present, is placed before that group's
                            // features.
                            JaltaRa.Feature coregFeature = GetLayerFeature(lxPlanFeatures);
                            if (coregFeature != null) 
                            {
                                Polylines.Add(coregFeature);
                            }
                            for (int i = 0; i < lxPlanFeatures.PlanFeature.Length; i++)
                            {
                                File_MCD.LX.PlanFeature lxPlanFeature = lxPlanFeatures.PlanFeature[i];

                                // Text and image features are recognised by an exact,
                                // case-sensitive description.
                                if (lxPlanFeature.desc == "mcText" || lxPlanFeature.desc == "mcImage")
                                {
                                    StoreLxPlanFeatureText(lxPlanFeature, Polylines);
                                }
                                else
                                {
                                    StoreLxPlanFeature(lxPlanFeature, Polylines, ud);
                                }

                            }
                        }
                    }
                }
            return Polylines;
        }

        /// <summary>
        /// Get the layer definition feature from a landxml plan features element
        /// </summary>
        /// <param name="lxPlanFeatures">landxml plan features element</param>
        /// <returns>layer Feature</returns>
        public JaltaRa.Feature GetLayerFeature(PlanFeatures lxPlanFeatures)
        {
            // Returns the first feature whose description is exactly "LayerDefinition", converted
            // with its properties. Returns null when there is none.
            if (lxPlanFeatures.Feature != null && lxPlanFeatures.Feature.Length>0)
            {
                foreach(Feature localFeature in lxPlanFeatures.Feature)
                {
                    if (localFeature.desc == "LayerDefinition")
                    {
                        return GetCSSurveyFeature(localFeature);
                    }
                }
            }
            return null;
        }

        public string GetTargetPointCodeFromFeature2(Feature feature, string desc)
        {
            // Builds the code from the converted feature's name. A feature named "KERB" with
            // string "2" gives "KERB02", with only desc "TOP" gives "KERB/TOP", and with neither
            // gives "KERB". With no name, the string value alone is the code.
            string code = "";
            JaltaRa.Feature localFeature = GetCSSurveyFeature(feature);
            if (!string.IsNullOrEmpty(localFeature.Name))
            {
                if (!string.IsNullOrEmpty(localFeature.FeatureString))
                {
                    // Name, then "0"; the string value is appended below, for example "FENCE0"
                    // followed by the string value.
                    code = localFeature.Name + "0";
                }
                else if (!string.IsNullOrEmpty(desc))
                {
                    code = localFeature.Name + "/" + desc;
                }
                else
                {
                    code = localFeature.Name;

                }
            }
            // A string value is added whenever present.
            if(!string.IsNullOrEmpty(localFeature.FeatureString))
            {
                if(string.IsNullOrEmpty(code))
                {
                    code = localFeature.FeatureString;
                }
                else
                {
                    code += localFeature.FeatureString;
                }
            }
            return code;
        }
        public string GetTargetPointCodeFromFeature(Feature feature, string desc)
        {
            // Unlike the variant above, this uses the element's code attribute, not its name, and
            // ignores the string value when there is no code. Code "TREE" with string "4" gives
            // "TREE04", and no code gives an empty result.
            string code = "";
            JaltaRa.Feature localFeature = GetCSSurveyFeature(feature);
            if (!string.IsNullOrEmpty(feature.code))
            {
                if (!string.IsNullOrEmpty(localFeature.FeatureString))
                {
                    code = feature.code + "0" + localFeature.FeatureString;
                }
                else if (!string.IsNullOrEmpty(desc))
                {
                    code = feature.code + "/" + desc;
                }
                else
                {
                    code = feature.code;

                }
            }
            return code;
        }

        /// <summary>
        /// Create a survey feature from a landxml feature
        /// </summary>
        /// <param name="item">landxml feature</param>
        public JaltaRa.Feature GetCSSurveyFeature(File_MCD.LX.Feature item)
        {
            // Name and description start from the element's attributes. FeatureString stays null
            // unless a "string" property is present.
            JaltaRa.Feature feature_in = new JaltaRa.Feature();
            feature_in.Name = item.name;
            feature_in.Desc = item.desc;
            feature_in.FeatureString = null;

            if (item.Property != null && item.Property.Length > 0)
                foreach (File_MCD.LX.Property property in item.Property)
                {
                    // Every property is copied. Labels "name", "desc" and "string", matched
                    // without regard to case, also override the matching field, and a later
                    // property with the same label wins.
                    feature_in.AddProperty(property.label, property.value);
                    if (string.Compare(property.label, "name", true)==0)
                    {
                        feature_in.Name = property.value;
                    }
                    if (string.Compare(property.label, "desc", true) == 0)
                    {
                        feature_in.Desc = property.value;
                    }
                    if (string.Compare(property.label, "string", true) == 0)
                    {
                        feature_in.FeatureString = property.value;
                    }
                }
            return feature_in;
        }
        public void StoreLxPlanFeature(File_MCD.LX.PlanFeature lxPlanFeature, ArrayList parcels, Utility_Data ud)
        {
            // Plan features are built with false passed to Polyline, while parcels and alignments
            // pass true.
            Polyline parcel = new Polyline(false);
            parcels.Add(parcel);
            StringBuilder codes = new StringBuilder();
            if (lxPlanFeature.Items != null)
                foreach (object item in lxPlanFeature.Items)
                {
                    if (item.GetType() == typeof(File_MCD.LX.CoordGeom))
                    {
                        File_MCD.LX.CoordGeom lxCoordGeom = (File_MCD.LX.CoordGeom)item;
                        // All CoordGeom items of this feature fill the same geometry list, and
                        // each call's returned code text is appended.
                        string polylineCode = StoreCoordGeometry( ud, lxCoordGeom, parcel.Geometry);
                        if (!string.IsNullOrEmpty(polylineCode))
                        {
                            codes.Append(polylineCode);
                        }
                    }
                    else if (item.GetType() == typeof(File_MCD.LX.PointType))
                    {
                        // StorePointFromParcel
                        string pntRef = ((File_MCD.LX.PointType)item).pntRef;
                        // A point item only contributes its reference to Locations. No coordinates
                        // are read from it.
                        parcel.Locations.Add(pntRef);
                    }
                }
            parcel.PointCodes = codes.ToString();
        }
        public void StoreLxPlanFeatureText(File_MCD.LX.PlanFeature lxPlanFeature, ArrayList parcels )
        {
            JaltaRa.FieldNote note = new JaltaRa.FieldNote();
            // The note type is the feature description, either "mcText" or "mcImage".
            note.Type = lxPlanFeature.desc;
            parcels.Add(note);
            if (lxPlanFeature.Items != null)
                foreach (object item in lxPlanFeature.Items)
                {
                    if (item.GetType() == typeof(File_MCD.LX.FieldNote))
                    {
                        File_MCD.LX.FieldNote fnText = (File_MCD.LX.FieldNote)item;
                        if (fnText.Text != null && fnText.Text.Length > 0)
                        {
                            // Only the first text entry is kept, and a later FieldNote item
                            // replaces it.
                            note.Text = fnText.Text[0];
                        }
                    }
                    else if (item.GetType() == typeof(File_MCD.LX.PointType))
                    {
                        File_MCD.LX.PointType pntLocation = (File_MCD.LX.PointType)item;
                        bool heightSet1 = false;
                        double[] point1 = new double[3];
                        // The insert position goes through the same conversion, value swap and
                        // vector offset as other points. Without coordinates it is (0, 0).
                        GetLXPointTypeCoords(ref point1, pntLocation.Text, ref heightSet1);
                        note.InsertPoint = new PointD(point1[0], point1[1]);
                    }
                    else if (item.GetType() == typeof(File_MCD.LX.Feature))
                    {
                        File_MCD.LX.Feature feature = (File_MCD.LX.Feature)item;
                        note.SetMainAttributes(GetCSSurveyFeature(feature));
                    }
                }
        }
        public void StoreLxParcel(Parcel lxParcel, ArrayList parcels, Utility_Data ud)
        {
            // Codes gathered from all coordinate geometries of this parcel end up in PointCodes.
            StringBuilder codes = new StringBuilder();
            Polyline parcel = new Polyline(true);
            parcels.Add(parcel);

            // The name falls back from name to desc, is passed through
            // RemoveOIDFromLandXMLParcelName, and if still empty becomes "Parcel " plus the parcel
            // type. It is then trimmed and uppercased, so " lot 5 " becomes "LOT 5".
            parcel.Name = lxParcel.name;
            if(string.IsNullOrEmpty(parcel.Name))
            {
                parcel.Name = lxParcel.desc;
            }
            parcel.Name = CStools.RemoveOIDFromLandXMLParcelName(parcel.Name);
            if (string.IsNullOrEmpty(parcel.Name))
            {
                parcel.Name = "Parcel " + lxParcel.parcelType;
            }
            if (!string.IsNullOrEmpty(parcel.Name))
            {
                parcel.Name = parcel.Name.Trim().ToUpper();
                parcel.AddProperty("Name", parcel.Name);
            }
            if (!string.IsNullOrEmpty(lxParcel.desc))
            {
                parcel.AddProperty("Desc", lxParcel.desc);
            }
            if (lxParcel.areaSpecified)
            {
                // The area is converted with the area unit and formatted by AreaText, with 4
                // passed as its second argument.
                parcel.AddProperty("Area", pgmset.AreaText(
                    pgmset.ConvertDistanceFromUser(lxParcel.area, unitManager.unitsArea), 4));
            }
            if (lxParcel.Items != null)
                foreach (object item in lxParcel.Items)
                {
                    if (item.GetType() == typeof(File_MCD.LX.Parcels))
                    {
                        // sub parcels
                        File_MCD.LX.Parcels lxParcels = (File_MCD.LX.Parcels)item;
                        if (lxParcels.Parcel != null)
                            for (int i = 0; i < lxParcels.Parcel.Length; i++)
                            {
                                // Sub parcels go into the same result list right after their
                                // parent and share its Utility_Data.
                                StoreLxParcel(lxParcels.Parcel[i], parcels, ud);
                            }
                    }
                    else if (item.GetType() == typeof(File_MCD.LX.PointType))
                    {
                        // A point item records the parcel's centre as properties, not as a vertex.
                        StorePointFromParcel((File_MCD.LX.PointType)item, parcel);
                    }
                    else if (item.GetType() == typeof(File_MCD.LX.CoordGeom))
                    {
                        File_MCD.LX.CoordGeom lxCoordGeom = (File_MCD.LX.CoordGeom)item;
                        string polylineCode = StoreCoordGeometry(ud, lxCoordGeom, parcel.Geometry);
                        if (!string.IsNullOrEmpty(polylineCode))
                        {
                            codes.Append(polylineCode);
                        }
                    }
                }
            if (string.IsNullOrEmpty(parcel.Type))
            {
                // Parcels without a type get the localized parcel text.
                parcel.Type = Platform.GetString("mc.Name.Parcel.Text");
            }
            parcel.PointCodes = codes.ToString();
        }
        public void StoreLxAlignment(Alignment lxParcel, ArrayList parcels, Utility_Data ud)
        {
            StringBuilder codes = new StringBuilder();
            Polyline parcel = new Polyline(true);
            parcels.Add(parcel);

            // Names follow the parcel rules without the final type fallback, so an alignment with
            // no name and no desc keeps an empty name and gets no Name property.
            parcel.Name = lxParcel.name;
            if (string.IsNullOrEmpty(parcel.Name))
            {
                parcel.Name = lxParcel.desc;
            }
            parcel.Name = CStools.RemoveOIDFromLandXMLParcelName(parcel.Name);
            if (!string.IsNullOrEmpty(parcel.Name))
            {
                parcel.Name = parcel.Name.Trim().ToUpper();
                parcel.AddProperty("Name", parcel.Name);
            }
            if (!string.IsNullOrEmpty(lxParcel.desc))
            {
                parcel.AddProperty("Desc", lxParcel.desc);
            }
            if (lxParcel.Items != null)
                foreach (object item in lxParcel.Items)
                {
                    if (item.GetType() == typeof(File_MCD.LX.Alignments))
                    {
                        // sub alignments
                        File_MCD.LX.Alignments lxAlignments1 = (File_MCD.LX.Alignments)item;
                        if (lxAlignments1.Alignment != null)
                            for (int i = 0; i < lxAlignments1.Alignment.Length; i++)
                            {
                                // Nested alignments go into the same result list right after their
                                // parent.
                                StoreLxAlignment(lxAlignments1.Alignment[i], parcels, ud);
                            }
                    }
                    else if (item.GetType() == typeof(File_MCD.LX.PointType))
                    {
                        StorePointFromParcel((File_MCD.LX.PointType)item, parcel);
                    }
                    else if (item.GetType() == typeof(File_MCD.LX.CoordGeom))
                    {
                        File_MCD.LX.CoordGeom lxCoordGeom = (File_MCD.LX.CoordGeom)item;
                        string polylineCode = StoreCoordGeometry(ud, lxCoordGeom, parcel.Geometry);
                        if (!string.IsNullOrEmpty(polylineCode))
                        {
                            codes.Append(polylineCode);
                        }
                    }
                }
            if (string.IsNullOrEmpty(parcel.Type))
            {
                // Alignments without a type get the localized alignment text.
                parcel.Type = Platform.GetString("mc.Name.Alignment.Text");
            }
            parcel.PointCodes = codes.ToString();
        }
        public void StorePointFromParcel(File_MCD.LX.PointType point, Polyline mcpolyline)
        {
            // The centre name is always recorded. Coordinate text is preferred, and the reference
            // is used only when the point has no text.
            mcpolyline.AddProperty("Center", point.name);
            if (point.Text != null && point.Text.Length > 0)
            {
                mcpolyline.AddProperty("CenterCoords", point.Text[0]);
            }
            else if (!string.IsNullOrEmpty(point.pntRef))
            {
                mcpolyline.AddProperty("CenterPoint", point.pntRef);
            }
        }

        public string StoreCoordGeometry(Utility_Data ud, File_MCD.LX.CoordGeom coordGeom, ArrayList geometry)
        {
            // A missing geometry element or an empty one contributes nothing and returns an empty
            // code.
            if (coordGeom == null || coordGeom.Items == null)
            {
                return "";
            }

            // Lines, irregular lines and curves are handled. Items of any other type are skipped.
            for (int i = 0; i < coordGeom.Items.Length; i++)
            {
                if (coordGeom.Items[i].GetType() == typeof(Line))
                {
                    CoordinateGeometry mcCoordGeom = new CoordinateGeometry();
                    Line lineCoordGeom = (Line)coordGeom.Items[i];
                    // Start and end are resolved through GetOrStoreCgPoint, so a vertex either
                    // reuses a known number or becomes a new MCD point.
                    GetOrStoreCgPoint(lineCoordGeom.Start, CoordinateGeometry.PointType.Start, mcCoordGeom, ud);
                    GetOrStoreCgPoint(lineCoordGeom.End, CoordinateGeometry.PointType.End, mcCoordGeom, ud);
                    geometry.Add(mcCoordGeom);
                }
                else if (coordGeom.Items[i].GetType() == typeof(IrregularLine))
                {
                    CoordinateGeometry mcCoordGeom = new CoordinateGeometry();
                    IrregularLine irregular = (IrregularLine)coordGeom.Items[i];
                    // An irregular line starts one segment at its Start. Intermediate points split
                    // it into a chain of segments.
                    GetOrStoreCgPoint(irregular.Start, CoordinateGeometry.PointType.Start, mcCoordGeom, ud);
                    if(!string.IsNullOrEmpty(irregular.Item))
                    {
                        ArrayList points = new ArrayList();
                        // The point list is split on single spaces and grouped by dimension. 2D "1
                        // 2 3 4" gives "1 2" and "3 4", and 3D groups of three give points with
                        // heights.
                        string[] pnts = irregular.Item.Split(' ');
                        int j = 0;
                        PointType thisPoint = null;

                        // Only 2D and 3D point lists are grouped. Any other list kind gives no
                        // intermediate points.
                        if (irregular.ItemElementName == ItemChoiceType.PntList2D || irregular.ItemElementName == ItemChoiceType.PntList3D)
                        {
                            int mod = 2;
                            if(irregular.ItemElementName == ItemChoiceType.PntList3D)
                            {
                                mod = 3;
                            }
                            foreach (string pnt in pnts)
                            {
                                if(j ==0 || j == mod)
                                {
                                    j = 0;
                                    thisPoint = new PointType();
                                    thisPoint.pointGeometry = pointGeometryType.point;
                                    thisPoint.Text = new string[1];
                                    points.Add(thisPoint);
                                    thisPoint.Text[0] = pnt;
                                }
                                else
                                {
                                    thisPoint.Text[0] = thisPoint.Text[0] + " " + pnt;
                                }
                                j++;
                            }
                        }
                        if(points.Count > 0)
                        {
                            // Each pass ends the current segment at the next intermediate point,
                            // adds it, and then starts a new DrawLine segment from that point.
                            foreach (PointType pntType in points)
                            {
                                // For Start S, intermediate points P1 and P2, and End E, this
                                // yields the segments S-P1 and P1-P2. The final segment P2-E is
                                // closed after the loop.
                                uint fromPnt = GetOrStoreCgPoint(pntType, 
                                    CoordinateGeometry.PointType.End, mcCoordGeom, ud);
                                // The new segment starts from the number and position the finished
                                // segment ended on.
                                PointD thisPoint2 = new PointD(mcCoordGeom.toD);
                                geometry.Add(mcCoordGeom);
                                mcCoordGeom = new CoordinateGeometry();
                                mcCoordGeom.Type = "DrawLine";
                                mcCoordGeom.from = fromPnt;
                                mcCoordGeom.fromD = thisPoint2;
                            }
                        }

                    }

                    // The last open segment, or the only one when there were no intermediate
                    // points, is closed at the line's End.
                    GetOrStoreCgPoint(irregular.End, CoordinateGeometry.PointType.End, mcCoordGeom, ud);

                    geometry.Add(mcCoordGeom);
                }
                else if (coordGeom.Items[i].GetType() == typeof(Curve))
                {
                    // The curve's rotation is stored as the name of its enum value.
                    CoordinateGeometry mcCoordGeom = new CoordinateGeometry(true);
                    Curve curveCoordGeom = (Curve)coordGeom.Items[i];
                    mcCoordGeom.ArcType = curveCoordGeom.rot.ToString();

                    if (curveCoordGeom.Items != null)
                    {
                        int j = 0;
                        foreach (object item in curveCoordGeom.Items)
                        {
                            // ItemsElementName runs parallel to Items, and j keeps the two
                            // aligned. It gives each point its Start, End or Center role, and
                            // other roles are ignored.
                            if (curveCoordGeom.ItemsElementName[j] == ItemsChoiceType.Start)
                            {
                                GetOrStoreCgPoint((File_MCD.LX.PointType)item, CoordinateGeometry.PointType.ArcStart, mcCoordGeom, ud);
                            }
                            else if (curveCoordGeom.ItemsElementName[j] == ItemsChoiceType.End)
                            {
                                GetOrStoreCgPoint((File_MCD.LX.PointType)item, CoordinateGeometry.PointType.ArcEnd, mcCoordGeom, ud);
                            }
                            else if (curveCoordGeom.ItemsElementName[j] == ItemsChoiceType.Center)
                            {
                                GetOrStoreCgPoint((File_MCD.LX.PointType)item, CoordinateGeometry.PointType.ArcCenter, mcCoordGeom, ud);
                            }
                            j++;
                        }
                        // The arc is added only when ArcExists is true after the roles have been
                        // assigned.
                        if (mcCoordGeom.ArcExists)
                        {
                            geometry.Add(mcCoordGeom);
                        }
                    }
                }
            }
            // The returned code covers every entry in geometry, including entries added by earlier
            // calls that used the same list.
            if (geometry.Count == 0)
            {
                return "";
            }
            StringBuilder codes = new StringBuilder();
            // Each entry must be a CoordinateGeometry for this cast loop to work.
            foreach (CoordinateGeometry myline in geometry)
            {
                codes.Append(myline.PolylineCodeAsString);
            }
            return codes.ToString();
        }

        /// <summary>
        /// Get Surface item : Triangles, Points and Neighbours
        /// </summary>
        /// <param name="DefaultCode"></param>
        /// <returns></returns>
        public ArrayList GetLxSurfacesData(string DefaultCode)
        {
            // Returns one Surface per surface element, in document order, each with faces,
            // neighbours and a map from 1-based point index to MCD point number.
            ArrayList surfacearray = new ArrayList();
            bool coordsFound = false;
            Utility_Data ud = new Utility_Data(pgmset.GetFieldSettings, DefaultCode);
            if (lxData.Items != null)
                foreach (object item2 in lxData.Items)
                {
                    if (item2.GetType() == typeof(File_MCD.LX.Surfaces))
                    {
                        Surfaces lxSurfaces = (File_MCD.LX.Surfaces)item2;
                        if ( lxSurfaces.Surface != null)
                            for (int i = 0; i < lxSurfaces.Surface.Length; i++)
                            {
                                // For each surface
                                JaltaRa.Surface surface = new JaltaRa.Surface();
                                surface.Faces = new ArrayList();
                                surface.Neighbours = new ArrayList();
                                surface.FaceIndicies = new Dictionary<int, uint>();
                                // The surface name also becomes the override code for its points
                                // that have no code.
                                surface.Name = lxSurfaces.Surface[i].name;
                                surfacearray.Add(surface);

                                if (lxSurfaces.Surface[i].Items !=null)
                                    for (int j = 0; j < lxSurfaces.Surface[i].Items.Length; j++)
                                    {
                                        if (lxSurfaces.Surface[i].Items[j].GetType() == typeof(File_MCD.LX.Definition))
                                        {
                                            File_MCD.LX.Definition definition = (File_MCD.LX.Definition)lxSurfaces.Surface[i].Items[j];
                                            surface.Type = definition.surfType.ToString();
                                            // Points are numbered from 1 in document order, which
                                            // is the index the face strings use. A second
                                            // Definition restarts at 1, and indices already
                                            // present keep their first number.
                                            int counter = 1;
                                            if (definition.Pnts !=null)
                                            {
                                                foreach (P p in definition.Pnts)
                                                {
                                                    // Duplicates are disallowed, so a surface point at
                                                    // an existing MCD position maps to that point's
                                                    // number rather than a new one.
                                                    uint ptno = storeCgPoint(p, false, ud, surface.Name, ref coordsFound, null);
                                                    if (!surface.FaceIndicies.ContainsKey(counter))
                                                    {
                                                        surface.FaceIndicies.Add(counter, ptno);
                                                    }
                                                    counter++;
                                                }
                                            }
                                            if (definition.Faces != null)
                                            {
                                                foreach (Faces face in definition.Faces)
                                                {
                                                    if (face.F != null)
                                                    {
                                                        foreach (F f in face.F)
                                                        {
                                                            if (f.Text != null && f.Text.Length > 0)
                                                            {
                                                                string faceIndex = f.Text[0];
                                                                if (faceIndex != null && !string.IsNullOrEmpty(faceIndex.Trim()))
                                                                {
                                                                    // Face and neighbour strings are trimmed and wrapped
                                                                    // as Face objects. Blank entries are skipped, so a
                                                                    // face without neighbours adds nothing to
                                                                    // Neighbours.
                                                                    surface.Faces.Add(new Face(faceIndex.Trim()));
                                                                }
                                                            }
                                                            if (f.n != null && f.n.Length > 0)
                                                            {
                                                                string faceIndex = f.n[0];
                                                                if (faceIndex != null && !string.IsNullOrEmpty(faceIndex.Trim()))
                                                                {
                                                                    surface.Neighbours.Add(new Face(faceIndex.Trim()));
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
            return surfacearray;
        }

        /// <summary>
        /// Open LandXML from a string. Returns the object if it is created.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public LandXML OpenLandXMLString(string data)
        {
            // The previous document is dropped first, so a failed open leaves no stale tree
            // behind.
            lxData = null;

            //Version between LandXML 1.0. 1.1 and 1.2 is xmlns attribute and version e.g. "http://www.landxml.org/schema/LandXML-x.1"
            int versionNo = 12;
            if (!string.IsNullOrEmpty(data))
            {
                // Text that does not contain "<LandXML" is rejected with null, and the unit
                // manager is left as it was.
                if (!data.Contains("<LandXML"))
                {
                    return null;
                }
                // LandXML file version checks. Must be done because xml namespace is different between versions.
                versionNo = GetXMLVersion(data, false);

                // Since namespaces are strong typed in XMLSerializer, convert LandXML-1.1 and 1.0 to 1.2
                if (versionNo != 12)
                {
                    // Anything other than 12 is rewritten, including -1 from a failed version
                    // check, which is treated like 1.0.
                    string namespace11 = "LandXML-1.0";
                    if (versionNo == 11)
                    {
                        namespace11 = "LandXML-1.1";
                    }

                    StringBuilder landxml12 = new StringBuilder();
                    // The rewrite is purely textual: every occurrence on a line is replaced,
                    // wherever it appears. Lines without the old namespace are copied as they are.
                    using (System.IO.StringReader reader = new System.IO.StringReader(data))
                    {
                        string textLine;
                        while ((textLine = reader.ReadLine()) != null)
                        {
                            if (textLine.Contains(namespace11))
                            {
                                // stop11 is one past the last index where a match can start. For a
                                // 20-character line and the 11-character namespace it is 10, so
                                // Substring never runs past the end.
                                int stop11 = textLine.Length - namespace11.Length + 1;
                                for (int i = 0; i < textLine.Length;)
                                {
                                    if (i < stop11 && (textLine.Substring(i, namespace11.Length) == namespace11))
                                    {
                                        landxml12.Append("LandXML-1.2");
                                        i = i + namespace11.Length;
                                    }
                                    else
                                    {
                                        landxml12.Append(textLine[i]);
                                        i++;
                                    }
                                }
                                landxml12.AppendLine();
                            }
                            else
                            {
                                landxml12.AppendLine(textLine);
                            }
                        }
                    }
                    data = landxml12.ToString();
                }

                try
                {
                    // On any load failure the error is shown and an empty document is used, so
                    // text containing "<LandXML" always returns a non-null document.
                    lxData = ObjectXMLSerializer<LandXML>.LoadFromString(data);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                    lxData = new LandXML();
                }
                lxData.Initial();
            }
            if (lxData != null)
            {
                // The unit manager is refreshed only when a document exists. A null return keeps
                // the previous units.
                unitManager = lxData.GetUnitManager();
            }
            return lxData;
        }

        /// <summary>
        /// Open the LandXML file. Returns the object if it is created.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public LandXML OpenLandXML(string fileName)
        {
            // The previous document is dropped first. A missing file returns null and leaves the
            // unit manager unchanged.
            lxData = null;

            //Version between LandXML 1.0. 1.1 and 1.2 is xmlns attribute and version e.g. "http://www.landxml.org/schema/LandXML-x.1"
            int versionNo = 12;
            string file = fileName;
            if (System.IO.File.Exists(fileName))
            {
                // LandXML file version checks. Must be done because xml namespace is different between versions.
                versionNo = GetXMLVersion(fileName, true);

                // Since namespaces are strong typed in XMLSerializer, convert LandXML-1.1 and 1.0 to 1.2
                if (versionNo != 12)
                {
                    string namespace11 = "LandXML-1.0";
                    if (versionNo == 11)
                    {
                        namespace11 = "LandXML-1.1";
                    }
                    // Rewritten content goes to a temporary file, and the original file is not
                    // modified.
                    file = pgmset.GetNextTemporaryFile(".xml");
                    StreamWriter sw = new StreamWriter(file);
                    using (StreamReader reader = new StreamReader(fileName))
                    {
                        string textLine;
                        while ((textLine = reader.ReadLine()) != null)
                        {
                            if (textLine.Contains(namespace11))
                            {
                                StringBuilder landxml12 = new StringBuilder();
                                int stop11 = textLine.Length - namespace11.Length + 1;
                                for (int i = 0; i < textLine.Length;)
                                {
                                    if (i < stop11 && (textLine.Substring(i, namespace11.Length) == namespace11))
                                    {
                                        landxml12.Append("LandXML-1.2");
                                        i = i + namespace11.Length;
                                    }
                                    else
                                    {
                                        landxml12.Append(textLine[i]);
                                        i++;
                                    }
                                }
                                textLine = landxml12.ToString();
                            }
                            // Every line is written back, whether rewritten or not, so the
                            // temporary file keeps the original line order.
                            sw.WriteLine(textLine);
                        }
                    }
                    sw.Close();
                    sw.Dispose();
                }

                try
                {
                    // to load an xml file
                    lxData = ObjectXMLSerializer<LandXML>.Load(file, SerializedFormat.Document, null);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                    // On any load failure the error is shown and an empty document is used, so an
                    // existing file always returns a non-null document.
                    lxData = new LandXML();
                }
                lxData.Initial();
            }
            if (lxData != null)
            {
                unitManager = lxData.GetUnitManager();
            }
            return lxData;
        }

        /// <summary>
        /// Get the XML version number from the 1.0, 1.1 and 1.2 namespaces
        /// </summary>
        /// <param name="fileorstring"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        private int GetXMLVersion(string fileorstring, bool file)
        {
            // Loads the whole document once only to read the root namespace, returning 10, 11 or
            // 12, or -1 after showing the error.
            int versionNo = -1;
            try
            {
                XmlDocument reader = new XmlDocument();
                // With no resolver, external resources referenced by the document are not fetched
                // during this check.
                reader.XmlResolver = null;
                if (file)
                {
                    reader.Load(fileorstring);
                }
                else
                {
                    reader.LoadXml(fileorstring);
                }
                // LL 1.0 "http://www.LandXML.org/schema/LandXML-1.0"
                // LL 1.1 "http://www.LandXML.org/schema/LandXML-1.1"
                // LL 1.2 "http://www.LandXML.org/schema/LandXML-1.2"
                string LLversion = reader.DocumentElement.NamespaceURI;
                if (string.IsNullOrEmpty(LLversion))
                {
                    // An empty namespace is replaced by readable text, so the error shown below
                    // names the problem.
                    LLversion = "Namespace string is empty!";
                }
                // The checks run in order 1.0, 1.1, 1.2, and each one only tests whether the URI
                // contains the version text.
                if (LLversion.Contains("LandXML-1.0"))
                {
                    versionNo = 10;
                }
                else if (LLversion.Contains("LandXML-1.1"))
                {
                    versionNo = 11;
                }
                else if (LLversion.Contains("LandXML-1.2"))
                {
                    versionNo = 12;
                }
                else
                {
                    // An unknown namespace is thrown here and reported by the catch below, which
                    // returns -1.
                    throw new Exception("The version or Namespace for this file is not valid LandXML: " + LLversion);
                }
                reader = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return -1;
            }
            return versionNo;
        }

        /// <summary>
        /// Save LandXML File in XML format
        /// </summary>
        /// <param name="rt"></param>
        /// <param name="fileName"></param>
        public bool SaveLandXML(LandXML rt, string fileName)
        {
            // A read-only document is saved only after the user confirms. Declining returns false
            // and writes nothing.
            if(rt.readOnly)
            {
                if(!MessageBox.AskYesNo(" LandXML files are Read Only! Press Yes to overwrite."))
                {
                    return false;
                }

            }

            try
            {
                // to save as xml
                ObjectXMLSerializer<LandXML>.Save(rt, fileName, SerializedFormat.Document, null);
            }
            catch (Exception ex)
            {
                // Returns false after reporting the error, so callers can tell a failed save from
                // a successful one.
                Base.MessageBox.Show(ex.ToString() + "LandXML Save has failed. Please save again or report the error.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get XML version of LandXML object. Used to copy survey to clipboard.
        /// </summary>
        /// <param name="landxml"></param>
        public string SaveLandXMLString(LandXML landxml)
        {
            string xmlString = "";
            try
            {
                // On failure the returned text is an error message rather than XML, so the result
                // is never empty after an exception.
                xmlString = ObjectXMLSerializer<LandXML>.SaveToUTF8String(landxml);
            }
            catch (Exception ex)
            {
                Base.MessageBox.Show(ex.ToString() + "XML to clipboard. Please save again or report the error.");
                return "ObjectXMLSerializer - <File_MCD.LX.LandXML>.SaveToUTF8String(landxml) FAILED: " + ex.Message;
            }
            return xmlString;
        }
    }
}
