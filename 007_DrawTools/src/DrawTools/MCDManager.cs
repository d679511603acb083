/*
 * Holds one job data object (an MCD), together with the draw area it serves and the program
 * settings read from that area's app. It routes the editor's requests for points, layers, texts,
 * symbols, linestyles and surfaces into the MCD's point list, layer list and symbol tables. Most
 * methods use mcd without a null check, so CreateMCD or SetMCD must run first; Reset, IsSmallJob,
 * SetFileID and a few lookups do tolerate a missing job. Saving is split: SaveMCDFile_Initial
 * fills header values and the file ID, then SaveMCDFile_Main writes the header, points, layers and
 * final block. Layer edits keep the file layers and a LayerManager's display layers in step by
 * giving both the same layer ID, and the audit methods mark or drop duplicated and orphaned
 * records before the ID counters are rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using JaltaRa;
using CommonSettings;
using CommonSettings.Files;
using ControlBase;
using ControlBase.CaldeLin;
using System.Text;
using File_MCD;

using Base;

namespace DrawTools
{
    /// <summary>
    /// Works on the shared mcd reference in place and keeps no copies of its data, so every change
    /// made here is seen by any other holder of the same MCD object.
    /// </summary>
    [ComVisible(false)]
    public class MCDManager : IDisposable
    {
        /// <summary>
        /// Settings taken from the draw area's app at construction; they supply the first point
        /// number, the null height, the file ID counter, surface colours and contour defaults used
        /// below.
        /// </summary>
        private CurrentSettings PgmSet;

        /// <summary>
        /// Draw area passed to the constructor; later used for paper scale, the job log, the DGS
        /// flag and as the owner handed to converters, list managers and new drawing entities.
        /// </summary>
        private DrawAreaControl dac;
        /// <summary>
        /// Current job data; null until CreateMCD or SetMCD runs and again after DestroyMcd or
        /// Dispose. Members that dereference it without a check throw a NullReferenceException
        /// while it is null.
        /// </summary>
        private MCD mcd;
        /// <summary>
        /// The getter returns null when no job is loaded, but the setter has no such guard and
        /// throws while mcd is null.
        /// </summary>
        public MCheader JobExtents
        {
            get
            {
                if (mcd == null) return null;
                return mcd.MChead;
            }
            set { mcd.MChead = value; }
        }
        public MCDManager(DrawAreaControl dacin)
        {
            // dacin must not be null and must already have an app, because its settings are read
            // immediately on the next line.
            dac = dacin;
            PgmSet = dac.GetApp().PgmSet;
        }
        public void Dispose()
        {
            // DestroyMcd disposes the job data before the references are dropped, so after Dispose
            // every member that dereferences mcd or PgmSet will throw.
            DestroyMcd();
            PgmSet = null;
            dac = null;
            mcd = null;
        }

        // user initiated end of existing job, or startup for new job
        // clear and write new flag

        public void Reset()
        {
            // When no job is loaded only SetScreenDefaults and SetFileID run, and both of those
            // return at once on a null mcd, so Reset then changes nothing.
            if (mcd != null)
            {
                mcd.Reset();
                // Point numbering restarts from the value PgmSet.SetFirstPointNumber returns, and
                // this must come after mcd.Reset so the cleared job does not keep its old next
                // number.
                mcd.SetNextPointNo(PgmSet.SetFirstPointNumber());
            }
            SetScreenDefaults();
            // Passing true forces a new file ID and a job log reset even when the current ID is
            // already 1000 or more.
            SetFileID(true);
        }
        public void SetMCD(MCD mcdin)
        {
            // The previous MCD is only replaced, not disposed, so whoever supplied it remains
            // responsible for disposing it.
            mcd = mcdin;
        }
        public void ResetIDs(long startID, long startLayerID)
        {
            // A no-op while no job is loaded; AuditJobWorker calls this with one past the highest
            // entity and layer IDs it found.
            if (mcd != null)
                mcd.ResetIDs(startID, startLayerID);
        }
        public void DestroyMcd()
        {
            if (mcd != null)
            {
                // After disposal the field is cleared even if it was already null, so a repeated
                // call does nothing.
                mcd.Dispose();
            }
            mcd = null;
        }

        // mcd - startup with a new MCD object.
        public MCD CreateMCD(SerializationEventArgs e)
        {
            // Starts a fresh load: with an existing MCD the old contents are cleared before the
            // new data is opened.
            return CreateMCD(e, false);
        }
        // this allows a new load, or open the current one and continuing (merge option)
        public MCD CreateMCD(SerializationEventArgs e, bool mergeWithExisting)
        {
            // The lowest point number is reset for both the reuse path and the new-object path. An
            // existing MCD is reused: the current settings are attached, its contents are cleared
            // unless merging, and Open then reads the new data into it, so a merge adds to what is
            // already there. Without an MCD a new one is constructed directly from the event args.
            PgmSet.ResetLowestPointNumber();
            if (mcd != null)
            {
                mcd.PgmSet = PgmSet;
                if (!mergeWithExisting)
                {
                    mcd.Clear();
                }
                mcd.Open(e);
            }
            else
            {
                mcd = new MCD(e, PgmSet, true);
            }

            // Runs on both paths, after the data is loaded, and the same object is returned that
            // the field now holds.
            mcd.NewPointLists();
            return mcd;
        }

        // only called from save or save_as 

        public int SaveMCDFile_Initial(int release, string currentLayer, SerializationEventArgs e)
        {
            // The release is narrowed to ushort and filesizepoints is the count of the whole point
            // list, including points that only sit on rejected layers.
            mcd.release = (ushort)release;
            mcd.currentlayer = currentLayer;
            mcd.filesizepoints = (uint)mcd.MCpointlist.Count;

            // Stays 0 for a plain Save; only SaveAs returns a file ID.
            int thisId = 0;

            // With false, a new ID is issued only when the current one is below 1000, so files
            // already carrying an ID keep it.
            SetFileID(false);
            // For SaveAs the ID held before renewal is returned and then a fresh one is forced.
            // Example: fileID 1500 with the settings counter at 1620 returns 1500 and leaves
            // mcd.fileID at 1620 and the counter at 1621.
            if (e.CurrentSaveType == SaveType.SaveAs)
            {
                thisId = mcd.fileID;
                SetFileID(true);
            }
            return thisId;
        }

        public void SaveMCDFile_Main()
        {
            // Collects every point number held by a rejected layer, keyed by number, so that the
            // header and the point writer can both use the same set.
            SortedList rejects = new SortedList();
            GetRejectedPointNos(rejects);  // must be done before WriteHead() so that pointcount
            mcd.WriteHead(rejects.Count);


            // The same reject set computed above is handed to the point and symbol writer, so the
            // set used for the header count and the one used for writing cannot drift apart.
            mcd.SavePointsAndSymbols(rejects);


            // Only layers not flagged RejectThisLayer are written; the numeric and string
            // arguments are passed unchanged to WriteLayer for each layer.
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                if (!lay.RejectThisLayer)
                {
                    mcd.WriteLayer(lay, 1024, 512, "__IMG__");
                }
            }

            // SaveFinal runs last, after the header, points, symbols and layers have been written.
            mcd.SaveFinal();

        }
        public bool IsSmallJob()
        {
            // Reports true when no job is loaded, so callers can treat the missing job as small
            // without a separate null check.
            return (mcd == null) || (mcd.IsSmallJob());
        }
        public int GetValidPointCount()
        {
            // Counts point entries, not distinct point numbers: a number listed in two
            // non-rejected, non-empty layers adds 2.
            int valid = 0;
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                if (!lay.RejectThisLayer && !lay.IsEmpty(false))
                {
                    foreach (MCpoint mcpoint in lay.points)
                    {
                        valid++;
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// Points whose code is in skipCodes are not counted.
        /// </summary>
        public bool IsFileEmpty(string[] skipCodes)
        {
            // Returns false at the first non-rejected layer that still has content. With no skip
            // codes, any layer that is not empty by IsEmpty(false) decides it. With skip codes, a
            // layer counts only if it has texts or at least one point whose code is not in
            // skipCodes (matched ignoring case). Example: points coded "A" and "B" with skipCodes
            // {"a"} give count 1, so the result is false.
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                if (!lay.RejectThisLayer)
                {
                    if (skipCodes == null || skipCodes.Length == 0)
                    {
                        // we have at lease one valid layer and its not empty.
                        if (!lay.IsEmpty(false)) return false;
                    }
                    else
                    {
                        if (!lay.IsEmpty(false))
                        {
                            int count = 0;
                            foreach (MCpoint mcpoint in lay.points)
                            {
                                // A point whose file record is missing or invalid is never skipped
                                // and is counted as content.
                                MCfilept pt = GetFilePoint(mcpoint.ptno);
                                bool skip = false;
                                if (pt != null)
                                {
                                    foreach (string code in skipCodes)
                                    {
                                        if (String.Compare(code, pt.code, StringComparison.OrdinalIgnoreCase) == 0)
                                        {
                                            skip = true;
                                            break;
                                        }
                                    }
                                }
                                if (!skip)
                                    count++;
                            }
                            // Any text on the layer keeps it non-empty even when every point on it
                            // is skipped.
                            if (lay.texts.Count > 0 || count > 0) return false;
                        }
                    }
                }
            }
            // Also reached when the layer list is empty or every layer is rejected.
            return true;
        }
        public bool GetPointAttribute(uint pointNo, ref float height)
        {
            // Reads the raw record without the IsValid filter used by GetFilePoint; height is
            // written only on success, so on failure the caller's value is left untouched.
            MCfilept filept = mcd.GetFilePoint(pointNo);
            if (filept != null && mcd.HeightValid(filept))
            {
                height = filept.height;
                return true;
            }
            return false;
        }
        public bool HeightValid(MCfilept pt)
        {
            return mcd.HeightValid(pt);
        }
        public bool HeightValid(double ht)
        {
            return mcd.HeightValid(ht);
        }
        public MClayer GetMCLayerByName(string name)
        {
            return mcd.GetMCLayerByName(name, 0);
        }
        public MClayer GetMCLayerByName(string name, long id)
        {
            return mcd.GetMCLayerByName(name, id);
        }
        public int GetSymbolIndex(string code)
        {
            return mcd.GetSymbolIndex(code);
        }
        public bool IsHeightValid(MCfilept pt)
        {
            // Compares against the configured null height through issamepoint rather than
            // mcd.HeightValid, so only a height matching the null value is treated as invalid.
            if (SurveyMaths.issamepoint(pt.height, PgmSet.NULLHeightWorld))
            {
                return false;
            }
            return true;
        }
        public uint GetFilePoint(uint pointNo, ref PointD coords)
        {
            // Goes through the IsValid filter; on a miss it returns 0 and leaves coords unchanged.
            // coords must not be null because Copy is called on it.
            MCfilept filept = GetFilePoint(pointNo);
            if (filept != null)
            {
                coords.Copy(filept.GetPointD());
                return filept.ptno;
            }
            return 0;
        }
        public MCfilept GetFilePoint(string pointNo)
        {
            // Null, empty or non-numeric text, including negative numbers and values above
            // UInt32.MaxValue, gives null; "12" looks up point 12.
            if (!String.IsNullOrEmpty(pointNo))
            {
                uint ptno = 0;
                if (UInt32.TryParse(pointNo, out ptno))
                {
                    return GetFilePoint(ptno);
                }
            }
            return null;
        }
        public MCfilept GetFilePoint(uint pointNo)
        {
            MCfilept filept = mcd.GetFilePoint(pointNo);
            // A record that exists but fails IsValid is reported as missing, so callers see the
            // same result as for an unknown number.
            if (filept != null && filept.IsValid()) return filept;
            return null;
        }
        public MCfilept[] GetFilePoints(uint[] pointNos)
        {
            int count = 0;
            foreach (uint pt in pointNos)
            {
                if (pt > 0)
                    count++;
            }
            // Returns null when the array is empty or holds only zeros.
            if (count == 0) return null;
            MCfilept[] points = new MCfilept[count];
            for (int ix = 0; ix < count; ix++)
            {
                points[ix] = mcd.GetFilePoint(pointNos[ix]);
            }
            return points;
        }
        public bool IsFilePoint(uint pointNo)
        {
            // Same test as GetFilePoint(uint): the point must exist and be valid.
            MCfilept filept = mcd.GetFilePoint(pointNo);
            if (filept != null && filept.IsValid())
            {
                return true;
            }
            return false;
        }
        public MCfilept GetFirstPoint()
        {
            IEnumerator ie = GetMCPointEnum();
            // Takes the first value in the point list's own order; null when the list is empty.
            return ((ie.MoveNext()) ? (MCfilept)ie.Current : null);
        }
        public SortedList GetAllPoints()
        {
            return GetAllPoints(true);
        }
        public SortedList GetAllPoints(bool includetext)
        {
            // Despite its name, this list holds the points that are kept: keys are point numbers
            // and each value is true. With includetext set, every point is added. Without it,
            // points coded "text" (ignoring case) are added only when Contourable or when their
            // height is valid against the null height. Example: a "TEXT" point at the null height
            // that is not contourable is left out.
            SortedList rejects = new SortedList(128);
            foreach (MCfilept filept in mcd.MCpointlist.Values)
            {
                if (!rejects.ContainsKey(filept.ptno))
                {
                    if (includetext || (String.Compare("text", filept.code, StringComparison.OrdinalIgnoreCase) != 0))
                    {
                        rejects.Add(filept.ptno, true);
                    }
                    else if (filept.Contourable() || filept.IsHeightValid(PgmSet.NULLHeightWorld))
                    {
                        rejects.Add(filept.ptno, true);
                    }
                }
            }
            return rejects;
        }
        public SortedList GetAllPoints(string code)
        {
            SortedList rejects = new SortedList(128);
            foreach (MCfilept filept in mcd.MCpointlist.Values)
            {
                // Code matching here is exact and case-sensitive, unlike the case-insensitive test
                // in the overload above.
                if (filept.code == code)
                {
                    if (!rejects.ContainsKey(filept.ptno))
                    {
                        rejects.Add(filept.ptno, true);
                    }
                }
            }
            return rejects;
        }
        public SortedList GetAllPoints(string[] codes)
        {
            SortedList rejects = new SortedList(128);
            foreach (MCfilept filept in mcd.MCpointlist.Values)
            {
                foreach (string code in codes)
                {
                    // The inner break stops at the first matching code, so each point is added at
                    // most once even when codes repeats an entry.
                    if (filept.code == code)
                    {
                        if (rejects.ContainsKey(filept.ptno))
                            break;
                        rejects.Add(filept.ptno, true);
                        break;
                    }
                }
            }
            return rejects;
        }
        public SortedList GetLineArcPoints()
        {
            // Seeded with every point number (value true) before MCD's GetLineArcPoints processes
            // it with the true flag. ResetDGSZeroPointSymbols tests membership in the result.
            SortedList rejects = new SortedList(mcd.MCpointlist.Count);
            foreach (MCfilept filept in mcd.MCpointlist.Values)
            {
                if (!rejects.ContainsKey(filept.ptno))
                {
                    rejects.Add(filept.ptno, true);
                }
            }
            mcd.GetLineArcPoints(rejects, true);
            return rejects;
        }
        public SortedList GetLineWorkExtents(PointD bl, PointD tr)
        {
            SortedList rejects = new SortedList(128);
            foreach (MCfilept filept in mcd.MCpointlist.Values)
            {
                if (!rejects.ContainsKey(filept.ptno))
                {
                    rejects.Add(filept.ptno, true);
                }
            }
            // Every point number is passed as the third argument, and the corners are then read
            // back from MChead, so the header extents are updated as a side effect of this query.
            mcd.UpdatePointExtents(null, false, rejects);
            if (bl != null)
            {
                // Either corner may be null to skip it; the minimum corner comes from mine/minn
                // and the maximum corner from maxe/maxn.
                bl.Copy(mcd.MChead.mine, mcd.MChead.minn);
            }
            if (tr != null)
            {
                tr.Copy(mcd.MChead.maxe, mcd.MChead.maxn);
            }
            return rejects;
        }
        public ArcD GetArcD(Entity item)
        {
            // Only Draw2PointArc entities give a result. The three point numbers are requested in
            // from, to, centre order, and ArcD is built in that order; null is returned when the
            // entity is another type or the valid-only lookup returns null.
            if (item is Draw2PointArc)
            {
                Draw2PointArc arc = (Draw2PointArc)item;
                MCfilept[] filepts = mcd.GetFilePointsValidOnly(new uint[] { arc.GetPointNo(Tool.ARC_FROM), arc.GetPointNo(Tool.ARC_TO), arc.GetPointNo(Tool.ARC_CENTRE) });
                if (filepts != null)
                {
                    return new ArcD(filepts[0].GetPointD(), filepts[1].GetPointD(), filepts[2].GetPointD());
                }
            }
            return null;
        }
        public MCfilept[] GetArcFromPointOnEdge(double x, double y)
        {
            return mcd.GetArcFromPointOnEdge(x, y);
        }
        /// <summary>
        /// array of size 3, first two large size (lines and 3arcs), 3rd circles size 3
        /// </summary>
        /// <param name="ptNos"></param>
        /// <param name="filePoints">  size 3 always</param>
        /// <returns></returns>
        public int GetMCPointVertices(uint[] ptNos, MCfilept[] filePoints)
        {
            // A zero third point number selects the two-point form (no centre), otherwise the
            // three-point form is used. filePoints must have at least three slots even though the
            // two-point form fills only 0 and 1, and ptNos must have at least three entries
            // because index 2 is read.
            if (ptNos[2] == 0)
                return mcd.GetMCPointVertices(ptNos, ref filePoints[0], ref filePoints[1]);
            return mcd.GetMCPointVertices(ptNos, ref filePoints[0], ref filePoints[1], ref filePoints[2]);

        }
        public int GetMCPointVertices(uint[] ptNos, ref MCfilept frpt, ref MCfilept topt)
        {
            return mcd.GetMCPointVertices(ptNos, ref frpt, ref topt);
        }
        public int GetMCPointVertices(uint[] ptNos, ref MCfilept frpt, ref MCfilept topt, ref MCfilept cept)
        {
            return mcd.GetMCPointVertices(ptNos, ref frpt, ref topt, ref cept);
        }
        public MCfilept GetMCPointByCode(string code)
        {
            return mcd.GetMCPointByCode(code);
        }

        public void GetPointCoords(uint pointNo, ref double east, ref double north)
        {
            // east and north are written only for a non-zero, existing, valid point; otherwise the
            // caller's values remain.
            if (pointNo != 0)
            {
                MCfilept filept = mcd.GetFilePoint(pointNo);
                if (filept != null && filept.IsValid())
                {
                    east = filept.east;
                    north = filept.north;
                }
            }
        }
        public void GetPointCoords(MCpathEntityPoint pathPoint)
        {
            // Updates the path point in place under the same rule, leaving its coordinates
            // untouched on a miss.
            if (pathPoint.ptno != 0)
            {
                MCfilept filept = mcd.GetFilePoint(pathPoint.ptno);
                if (filept != null && filept.IsValid())
                {
                    pathPoint.east = filept.east;
                    pathPoint.north = filept.north;
                }
            }
        }
        public IEnumerator GetMCPointEnum()
        {
            // Reset places the enumerator before the first value, so callers must call MoveNext
            // before reading Current, as GetFirstPoint does.
            IEnumerator ie = mcd.MCpointlist.Values.GetEnumerator();
            ie.Reset();
            return ie;
        }
        public int GetPointCount()
        {
            return mcd.MCpointlist.Count;
        }
        public void GetLostPoints(SortedList pointNos)
        {
            mcd.GetLostPoints(pointNos);
        }
        public uint FindMCPoint(PointDuplicates deltaIn, double e, double n, bool visible)
        {
            return mcd.FindMCPoint(deltaIn, e, n, visible);
        }
        public uint FindMCPoint(PointDuplicates deltas, double e, double n, double h)
        {
            // When the height is usable, the height-aware search is used; otherwise the search
            // falls back to the 2D form with the same deltas.
            if (mcd.HeightValid(h))
                return mcd.FindMCPoint(deltas, e, n, h, true);
            return mcd.FindMCPoint(deltas, e, n, true);
        }
        public uint FindMCPoint(PointDuplicates deltas, double e, double n)
        {
            return mcd.FindMCPoint(deltas, e, n, true);
        }
        // uses default PDC settings, which snaps, tightly, to existing job points.
        public uint FindMCPoint(double e, double n, double h)
        {
            // Same height rule as above, but with null deltas so the MCD's default snapping is
            // used.
            if (mcd.HeightValid(h))
                return mcd.FindMCPoint(null, e, n, h, true);
            return mcd.FindMCPoint(null, e, n, true);
        }
        // uses default PDC settings, which snaps, tightly, to existing job points.
        public uint FindMCPoint(double e, double n)
        {
            return mcd.FindMCPoint(null, e, n, true);
        }
        public uint FindMCPoint(PointD pt)
        {
            return mcd.FindMCPoint(pt);
        }
        public uint FindMCPointInternal(double e, double n)
        {
            return mcd.FindMCPointInternal(e, n);
        }
        public uint FindFirstMCPoint(string code)
        {
            return mcd.FindFirstMCPoint(code, true);
        }
        public uint[] FindNearestMCPoints(double e, double n, bool visible, int count)
        {
            return mcd.FindNearestMCPoints(e, n, visible, count);
        }
        public uint FindNearestMCPoint(double e, double n, bool visible, uint[] exclusions)
        {
            return mcd.FindNearestMCPoint(e, n, visible, exclusions);
        }
        /// <summary>
        /// using a list of pointno's find the closest to x,y
        /// </summary>
        /// <param name="e"></param>
        /// <param name="n"></param>
        /// <param name="snapPoints"></param>
        /// <returns></returns>
        public uint FindNearestMCPoint(double e, double n, SortedList snapPoints)
        {
            // Scans only the given point numbers and returns the key of the closest one. Missing
            // records are skipped but ix still advances, so whichone stays aligned with key
            // positions. Example: keys {5, 9} at distances 3 and 1 give whichone 1 and return 9.
            // When no record lies closer than the 999999999 start, whichone stays 0 and the first
            // key is returned; an empty list gives 0. Keys must be uint because the loop casts
            // them.
            double mindist = 999999999.0d;
            int ix = 0;
            int whichone = 0;
            foreach (uint ptno in snapPoints.Keys)
            {
                MCfilept filept = mcd.GetFilePoint(ptno);
                if (filept != null)
                {
                    double dist = SurveyMaths.distance(e, n, filept.east, filept.north);
                    if (dist < mindist)
                    {
                        mindist = dist;
                        whichone = ix;
                    }
                }
                ix++;
            }
            if (snapPoints.Count == 0)
                return 0;
            return (uint)snapPoints.GetKey(whichone);
        }
        //	Returns a MCFiles text object link, given its ID
        public MCtext GetText(long layerid, long id)
        {
            return mcd.GetText(layerid, id);
        }
        //	Returns a MCFiles arc object link, given its ID
        public MCarc GetArc(long layerid, long id)
        {
            return mcd.GetArc(layerid, id);
        }

        public void Dump(bool cut, string menu, string layername)
        {
        }
        public void SetSelectionKeys(string layername, SelectedToolManager selectMng)
        {
            // Nothing is done without a job, without a selection manager, or when the selection is
            // empty.
            if ((mcd == null) || selectMng == null || selectMng.Count == 0)
                return;

            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                // The layer name must match exactly, including case. Each image text on that layer
                // passes its ID and its file name, without extension, so the selection entry is
                // re-keyed to this text.
                if (lay != null && lay.name == layername)
                {
                    for (int ix_text = 0; ix_text < lay.texts.Count; ix_text++)
                    {
                        MCtext mcText = lay.texts[ix_text];
                        if (mcText != null && MCDtools.IsImageText(mcText.str))
                        {
                            selectMng.ResetSelectedToolID(mcText.ID, mcText.GetCleanImageFileNameNoExtension());
                        }
                    }
                }
            }
        }
        public long GetImageSelectionID(string imagekey, bool consoleOnly)
        {
            if (mcd == null)
                return 0;

            // Searches every layer in list order and returns the ID of the first image text whose
            // cleaned file name matches imagekey ignoring case; "Photo1" matches "PHOTO1". Returns
            // 0 when nothing matches or no job is loaded. consoleOnly does not change the search.
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                for (int ix_text = 0; ix_text < lay.texts.Count; ix_text++)
                {
                    MCtext mcText = lay.texts[ix_text];
                    if (mcText != null && MCDtools.IsImageText(mcText.str))
                    {
                        string imageFile = mcText.GetCleanImageFileNameNoExtension();
                        if (String.Compare(imagekey, imageFile, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return mcText.ID;
                        }
                    }
                }
            }
            return 0;
        }

        public uint GetStatistics(string func, List<ControlBase.ListEntityBase> layerList)
        {
            uint largestPointNo = 0;
            uint lastPoint = 0;

            // Adds counts into the list entry whose Key equals each layer's ParentID, so child
            // layers with the same parent add to the same entry. Counters are incremented, not
            // reset, so the caller must supply zeroed entries. Layers with no matching entry are
            // skipped entirely, including for the returned largest point number. The matched entry
            // must be a ListLayer or the cast throws.
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                ControlBase.ListLayer layData = null;
                // lastPoint starts from the entry's stored LastPoint, so the maximum carries
                // across all layers that feed the same entry.
                lastPoint = 0;
                for (int ix = 0; ix < layerList.Count; ix++)
                {
                    if (layerList[ix].Key == lay.ParentID)
                    {
                        layData = (ControlBase.ListLayer)layerList[ix];
                        lastPoint = layData.LastPoint;
                        break;
                    }
                }
                if (layData != null)
                {
                    foreach (MCline ln in lay.lines)
                    {
                        layData.Lines++;
                    }
                    foreach (MCarc arc in lay.arcs)
                    {
                        layData.Arcs++;
                    }
                    foreach (MCtext text in lay.texts)
                    {
                        layData.Texts++;
                    }
                    foreach (MCpoint point in lay.points)
                    {
                        layData.Points++;
                        if (largestPointNo < point.ptno)
                            largestPointNo = point.ptno;
                        if (lastPoint < point.ptno)
                            lastPoint = point.ptno;
                    }
                    layData.LastPoint = lastPoint;
                }
            }
            return largestPointNo;
        }

        public MClayer GetLayer(long id)
        {
            // Returns null for an unknown ID instead of letting the indexer throw.
            if (mcd.MClayerlist.ContainsKey(id))
            {
                return mcd.MClayerlist[id];
            }
            return null;
        }
        public MClayer GetLayer(string name)
        {
            return mcd.GetMCLayerByName(name);
        }
        public MClayer GetLayer(string name, long id)
        {
            return mcd.GetMCLayerByName(name, id);
        }

        public int VerifyLayers(int len)
        {
            return mcd.VerifyLayers(len);
        }
        // convert for DXF, or other sources where we are not sure of upstates layer names, or other problems
        public void ConvertLayerNames(int len)
        {
            // UseDefault is turned off before any name is converted; the converter is disposed
            // after the loop, and uniqueness and length are enforced afterwards by
            // TruncateLayerNames.
            DXFConverter conv = new DXFConverter(dac, DXFConverter.ConverterType.LayerNameReverse);
            conv.UseDefault = false;
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                // Names are trimmed and upper-cased first. Any space, hyphen or underscore sends
                // the name down the split path, where each non-empty part is converted separately
                // and the results are joined with hyphens. Example: "my lay_2" becomes "MY LAY_2",
                // is split into MY, LAY and 2, and the three converted parts are joined as A-B-C.
                // Empty parts from adjacent separators are dropped.
                string originalLayerName = lay.name.Trim().ToUpper();
                bool isInvalidName = false;
                foreach (char ch in originalLayerName)
                {
                    if (ch == ' ' || ch == '-' || ch == '_') { isInvalidName = true; break; }
                }
                if (isInvalidName)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (string name in originalLayerName.Split(new char[] { ' ', '-', '_' }))
                    {
                        if (!String.IsNullOrEmpty(name))
                        {
                            string newPart = conv.GetName(name);
                            if (sb.Length > 0) sb.Append('-');
                            sb.Append(newPart);
                        }
                    }
                    lay.name = sb.ToString();
                }
                else
                {
                    lay.name = conv.GetName(originalLayerName);
                }
            }
            conv.Dispose();
            // make sure we do not have 2 LAYERS with the same named, such as rename from 'my lay' to 'myl' and 'myL'
            // results in 2 myl's.
            TruncateLayerNames(len);
        }
        // guarantee all layernames exist and are unique
        public void TruncateLayerNames(int len)
        {
            // Long names are shortened first, then repeats get a numeric suffix. A name whose
            // trimmed length exceeds len loses its spaces, is upper-cased and is cut to len; with
            // len 8, "Road Edge Left" becomes "RoadEdgeLeft" and then "ROADEDGE". Names at or
            // under len keep their case until a suffix is needed. The first layer with a name
            // keeps it, and later ones are renamed.
            SortedList layers = new SortedList();
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                if (lay.name.Trim().Length > len)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (char ch in lay.name)
                    {
                        if (ch == ' ')
                            continue;
                        sb.Append(ch);
                    }
                    if (sb.Length > len)
                    {
                        lay.name = sb.ToString().ToUpper().Substring(0, len);
                    }
                    else
                    {
                        lay.name = sb.ToString().ToUpper();
                    }
                }

                // Uniqueness uses the sorted list's default string comparison, which is
                // case-sensitive, so "Base" and "BASE" are treated as different names.
                if (!layers.ContainsKey(lay.name))
                {
                    layers.Add(lay.name, true);
                    continue;
                }
                // make sure the name is unique.
                for (int ix = 1; ix < 100; ix++)
                {
                    string name = lay.name;
                    string suffix = ix.ToString();
                    if ((name.Length + suffix.Length) >= len)
                    {
                        name = name.ToUpper().Substring(0, len - suffix.Length - 1);
                        name = name + suffix;
                    }
                    else
                    {
                        name = name.ToUpper();
                        name = name + suffix;
                    }
                    if (!layers.ContainsKey(name))
                    {
                        layers.Add(name, true);
                        lay.name = name;
                        break;
                    }
                }
            }
        }

        public MCD GetMcd()
        {
            return mcd;
        }
        public long GetLastEntityID()
        {
            // Defaults for the out values, which this overload discards after the call.
            string func = "";
            bool duplicates = false;
            uint largestPointNo = 0;
            int count = 0;

            return GetLastEntityID(func, ref duplicates, ref largestPointNo, ref count);
        }
        public long GetLastEntityID(string func, ref bool duplicates, ref uint lastPoint, ref int count)
        {
            // Collects the IDs of lines, arcs, texts not flagged deleted, and points from every
            // layer, while tracking the largest point number.
            long lastID = -1;
            lastPoint = 0;
            duplicates = false;
            count = 0;

            if (mcd != null)
            {
                ArrayList entityIDs = new ArrayList(1024);
                foreach (MClayer lay in mcd.MClayerlist.Values)
                {
                    foreach (MCline text in lay.lines)
                    {
                        entityIDs.Add(text.ID);
                    }
                    foreach (MCarc text in lay.arcs)
                    {
                        entityIDs.Add(text.ID);
                    }
                    foreach (MCtext text in lay.texts)
                    {
                        if (text.deleted)
                            continue;
                        entityIDs.Add(text.ID);
                    }
                    foreach (MCpoint point in lay.points)
                    {
                        entityIDs.Add(point.ID);
                        if (lastPoint < point.ptno)
                            lastPoint = point.ptno;

                    }
                }
                // count is the number of IDs gathered, including repeats.
                count = entityIDs.Count;
                if (entityIDs.Count > 0)
                {
                    // After an ascending sort, the last value seen is the largest ID, and any
                    // value equal to its predecessor marks a repeat. Example: IDs {7, 5, 7} sort
                    // to 5, 7, 7, giving lastID 7, duplicates true and count 3.
                    entityIDs.Sort();
                    int nDups = 0;
                    foreach (long id in entityIDs)
                    {
                        if (id == lastID)
                            nDups++;
                        lastID = id;
                    }
                    if (nDups > 0) duplicates = true;
                }
            }
            // With no job or no entities, 1001 is returned instead of -1.
            if (lastID != -1)
                return lastID;
            // avoid testing by having lastid=bound id. start big above existing 1.
            return 1001;
        }
        public long GetLastLayerID()
        {
            bool duplicates = false;

            return GetLastLayerID(ref duplicates);
        }

        public long GetLastLayerID(ref bool duplicates)
        {
            long lastID = -1;
            // duplicates is cleared only when a job is loaded; with no job the caller's value
            // stays as it was.
            if (mcd != null)
            {
                ArrayList entityIDs = new ArrayList(1024);
                duplicates = false;
                foreach (MClayer lay in mcd.MClayerlist.Values)
                {
                    entityIDs.Add(lay.ID);
                }
                if (entityIDs.Count > 0)
                {
                    // Uses the same sort-and-compare scan as GetLastEntityID, but over layer IDs;
                    // with no layers, 1001 is returned.
                    entityIDs.Sort();
                    int nDups = 0;
                    foreach (long id in entityIDs)
                    {
                        if (id == lastID)
                            nDups++;
                        lastID = id;
                    }
                    if (nDups > 0) duplicates = true;
                }
            }
            if (lastID != -1)
                return lastID;
            // avoid testing by having lastid=bound id. start big above existing 1.
            return 1001;
        }
        public bool GetJobSummary(ref CurrentSettingsJob data)
        {
            // The summary is the "__JX__" text on the job header layer, parsed from XML. On
            // success it gets the text's ID and is flagged as being in the job file. If parsing
            // returns null, the caller's variable is set to null and false is returned.
            MClayer layer = GetJobHeaderLayer();
            if (layer != null)
            {
                MCtext text = layer.GetText("__JX__");
                if (text != null)
                {
                    data = CurrentSettingsJob.GetDataFromXML("__JX__", text.str);
                    if (data != null)
                    {
                        data.ID = text.ID;
                        data.InJobFile = true;
                        return true;
                    }
                }
            }
            return false;
        }
        public MClayer GetJobHeaderLayer()
        {
            if (mcd != null)
            {
                foreach (MClayer lay in mcd.MClayerlist.Values)
                {
                    // Returns the first layer in list order whose name starts with "__JH__", so a
                    // longer name with that prefix also qualifies.
                    if (!String.IsNullOrEmpty(lay.name) && lay.name.StartsWith("__JH__"))
                    {
                        return lay;
                    }
                }
            }
            return null;
        }
        public long[] GetLayerKeys()
        {
            // Keys are copied out in the layer list's own order. With no job or no layers, a
            // single key 1 is returned, so callers never get an empty array.
            if (mcd != null && mcd.MClayerlist.Count > 0)
            {
                long[] keys = new long[mcd.MClayerlist.Count];
                mcd.MClayerlist.Keys.CopyTo(keys, 0);
                return keys;
            }
            return new long[] { 1 };
        }
        public void DeletePoint(uint point)
        {
            mcd.DeletePoint(point);
        }
        public uint SaveMCPoint(uint pnt, MCfilept data)
        {
            return mcd.SaveMCPoint(pnt, data);
        }
        /// <summary>
        /// set the next point for the current default number , or override.
        /// </summary>
        /// <param name="nextptno"></param>
        /// <returns></returns>
        public uint SetNextMCPointNo(uint nextptno)
        {
            return mcd.SetNextAvailablePointNo(nextptno);
        }

        public void UpdatePointExtents(double[] ext, bool expand)
        {
            // Points that only belong to rejected layers are kept out of the extent update.
            SortedList rejects = new SortedList(32);
            GetRejectedPointNos(rejects);
            mcd.UpdatePointExtents(ext, expand, rejects);

        }

        /// <summary>
        /// only raw points in layers that are rejected
        /// </summary>
        /// <param name="skipPoints"></param>
        public void GetRejectedPointNos(SortedList skipPoints)
        {
            // Adds every point number listed on a rejected layer that still exists in the point
            // list, with the value true. Numbers already present are left alone, so callers may
            // pre-seed the list. A point that also sits on a non-rejected layer is still added.
            foreach (long id in mcd.MClayerlist.Keys)
            {
                MClayer lay = mcd.MClayerlist[id];
                if (lay.RejectThisLayer)
                {
                    foreach (MCpoint mcpoint in lay.points)
                    {
                        if (!skipPoints.ContainsKey(mcpoint.ptno)
                            && mcd.MCpointlist.ContainsKey(mcpoint.ptno))
                        {
                            skipPoints.Add(mcpoint.ptno, true);
                        }
                    }
                }
            }
        }

        public void SetScreenDefaults()
        {
            // Without a job there is no header to reset.
            if (mcd == null) return;

            mcd.MChead.SetScreenDefaults();
        }
        public void SetFileID(bool always)
        {
            if (mcd == null) return;
            // On a New file, create a new file id, and reset the job log id's to 1
            // this id comes from another file. merge does not get a new id.
            // don't reset if this data came from a file.
            // or a new job.
            if (mcd.fileID < 1000 || always)
            {
                mcd.fileID = (ushort)PgmSet.GetViewSettings.FileID++;
                PgmSet.GetViewSettings.Final(); // save 
                mcd.ResetJobLog();
            }
        }
        public void SetDeleteWaiting(long layerID)
        {
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                // Every layer is checked, so any layer carrying that ID is flagged.
                if (layerID == lay.ID)
                {
                    lay.DeleteWaiting = true;
                }
            }
        }
        public void ClearDeleteWaiting()
        {
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                // Clears the flag on every layer, whatever its ID.
                lay.DeleteWaiting = false;
            }
        }
        /// <summary>
        /// when the user changes the name of the layer, reset the parent layer name, so data matches.
        /// </summary>
        /// <param name="layerMng"></param>
        public void ResetParentLayerNameAndID(LayerManager layerMng)
        {
            // Walks the display layers and, for each one with a file layer of the same ID, copies
            // the display layer's ParentID and its own LayerName into the file layer's ParentID
            // and parentname. Display layers with no file counterpart are skipped.
            for (int ix = 0; ix < layerMng.TheLayers.Count; ix++)
            {
                Layer tLayer = layerMng.TheLayers[ix];

                if (mcd.MClayerlist.ContainsKey(tLayer.ID))
                {
                    MClayer lay = mcd.MClayerlist[tLayer.ID];

                    string newLayerName = tLayer.LayerName;
                    if (lay.ParentID != tLayer.ParentID || lay.parentname != newLayerName)
                    {
                        lay.parentname = newLayerName;
                        lay.ParentID = tLayer.ParentID;
                    }
                }
            }
        }
        public void ResetPointSelectionLayerID(LayerManager layerMng)
        {
            // Only system layers that have a file layer of the same ID are processed. In each one,
            // every undeleted entity of exactly type DrawText (subclasses are excluded) holds a
            // layer name. When that name resolves to a display layer ID, each file text on the
            // system layer with the same string gets that ID in its e field, and the drawing text
            // is rebased and repainted.
            foreach (Layer tlayer in layerMng.TheSystemLayers)
            {
                string layerName = "";
                long layerID = 0;
                if (mcd.MClayerlist.ContainsKey(tlayer.ID))
                {
                    MClayer lay = mcd.MClayerlist[tlayer.ID];

                    // find our text entiy in tlayer.
                    foreach (Entity item in tlayer.Items)
                    {
                        if (item.Deleted || item.GetType() != typeof(DrawText)) continue;

                        DrawText text = (DrawText)item;
                        layerName = text.TheText;
                        layerID = layerMng.TheLayers.GetLayerID(layerName);
                        if (layerID > -1)
                        {
                            for (int ix = 0; ix < lay.texts.Count; ix++)
                            {
                                MCtext textData = lay.texts[ix];
                                if (textData.str == layerName)
                                {
                                    textData.e = layerID;  // MCtext.e is not the same as MCtext.layerid !!!!
                                    text.SetBaseData(dac, layerID, 0, 0, 90);
                                    text.Invalidate(dac);
                                }
                            }
                        }

                    }



                }
            }
        }
        public void ResetAllIDs(bool resetlayers)
        {

            // IDs are handed out layer by layer in the order lines, arcs, texts, then points, and
            // deleted texts are renumbered as well, which GetLastEntityID does not count.
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                foreach (MCline line in lay.lines)
                {
                    line.ID = mcd.NextId();
                }
                foreach (MCarc arc in lay.arcs)
                {
                    arc.ID = mcd.NextId();
                }
                foreach (MCtext text in lay.texts)
                {
                    text.ID = mcd.NextId();
                }
                foreach (MCpoint point in lay.points)
                {
                    point.ID = mcd.NextId();
                }
            }
            // The layers are copied out before the list is cleared, because the values collection
            // cannot be read once the list is emptied. Each layer is then added back through
            // AddUniqueLayerByName with 0 as the ID argument.
            if (resetlayers)
            {
                ArrayList layers = new ArrayList();
                foreach (MClayer lay in mcd.MClayerlist.Values)
                {
                    layers.Add(lay);
                }
                mcd.MClayerlist.Clear();

                foreach (MClayer lay in layers)
                {
                    mcd.AddUniqueLayerByName(0, lay);
                }
            }
        }
        public void SetNextPointNo()
        {
            // Makes the next point number the one GetNextAvailablePointNo reports.
            mcd.SetNextPointNo(mcd.GetNextAvailablePointNo());
        }
        public void SetNextPointNo(uint next)
        {
            mcd.SetNextPointNo(next);
        }
        public void SetNextStartPointNo(uint next)
        {
            // Same effect as SetNextPointNo(uint).
            mcd.SetNextPointNo(next);
        }
        /// <summary>
        /// sets next 'point' to be used to start.
        /// </summary>
        /// <returns></returns>
        public void SetNextDefaultPointNo(uint ptno)
        {
            // The number returned by SetNextAvailablePointNo for ptno is then made the next point
            // number.
            mcd.SetNextPointNo(mcd.SetNextAvailablePointNo(ptno));
        }
        /// <summary>
        /// returns max range point, that is not in use, ie not an existing ptno
        /// </summary>
        /// <returns>NUMBER_OF_POINTS +1</returns>
        public uint GetNextAvailablePointNo()
        {
            return mcd.GetNextAvailablePointNo();
        }
        public uint GetNextPointNumber()
        {
            // Passes false; the overload below lets the caller choose.
            return mcd.GetNextPointNo(false);
        }
        public uint GetNextPointNumber(bool inc)
        {
            return mcd.GetNextPointNo(inc);
        }
        public void RemoveDuplicatePoints(bool DgsMode)
        {
            uint thispt;
            // uint.MaxValue marks a point number not yet visited, and 0 marks one that has been
            // visited. Each pass takes the first unvisited number and searches the other points
            // for one within 0.011 by Distance. That test applies only in DgsMode, so without it
            // nothing is merged. The loop ends when no unvisited number remains.
            uint NULL_PI = uint.MaxValue;
            SortedList<uint, uint> duplic = new SortedList<uint, uint>();
            foreach (uint id in mcd.MCpointlist.Keys)
            {
                duplic.Add(id, NULL_PI);
            }

            bool foundOne = true;
            while (foundOne)
            {
                foundOne = false;
                thispt = NULL_PI;
                foreach (uint ptno in duplic.Keys)
                {
                    if (duplic[ptno] == NULL_PI)
                    {
                        thispt = ptno;
                        duplic[ptno] = 0; // set to visited
                        break;
                    }
                }
                if (thispt == NULL_PI) break;  // finished.

                MCfilept filept = GetFilePoint(thispt);
                foreach (MCfilept newptf in mcd.MCpointlist.Values)
                {
                    if (newptf.ptno != thispt)
                    {
                        if (DgsMode && filept != null && filept.Distance(newptf) < 0.011)
                        {
                            duplic[thispt] = newptf.ptno;
                            foundOne = true;
                            break;
                        }
                    }
                }

                // On a match, the other point is merged into the current one. Example: points 10
                // and 11 lie 0.005 apart; 10 is visited first and 11 is found, so 11's layer
                // entries are removed, line and arc ends at 11 become 10, and 11 leaves both the
                // point list and the tracking list.
                if (foundOne)
                {
                    // remove the later point (current) as we now know we have a duplicate.
                    uint dup = duplic[thispt];
                    UpdatePointNumber(dup, thispt);
                    mcd.MCpointlist.Remove(dup);
                    if (duplic.ContainsKey(dup))
                    {
                        duplic.Remove(dup);
                    }
                }
                else
                    foundOne = true; // process this while to the end;
            }
        }
        public void UpdatePointNumber(uint from, uint to)
        {
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                // Only the first entry with the old number is removed from each layer's point
                // list.
                int ix = -1;
                int ix2 = 0;
                foreach (MCpoint pt in lay.points)
                {
                    if (pt.ptno == from)
                    {
                        ix = ix2;
                        break;
                    }
                    ix2++;
                }
                if (ix > -1)
                {
                    lay.points.RemoveAt(ix);
                }
                // Line and arc end points are repointed, but arc centres are not changed here.
                foreach (MCline line in lay.lines)
                {
                    if (line.from == from) line.from = to;
                    if (line.topt == from) line.topt = to;
                }
                foreach (MCarc arc in lay.arcs)
                {
                    if (arc.from == from) arc.from = to;
                    if (arc.topt == from) arc.topt = to;
                }
            }
        }

        public void RejectLayer(string[] names)
        {
            // Names are resolved through GetMCLayerByName; unknown names are ignored. A rejected
            // layer is also taken out of annotation and set to plot 'N'.
            foreach (string ln in names)
            {
                MClayer lay = GetLayer(ln);
                if (lay != null)
                {
                    lay.RejectThisLayer = true;
                    lay.annotate = false;
                    lay.plot = 'N';
                }
            }
        }

        public bool SaveJobSummary(CurrentSettingsJob data)
        {
            // Passing true creates the summary text when it is missing.
            return SaveJobSummary(data, true);
        }

        public bool SaveJobSummary(CurrentSettingsJob data, bool create)
        {
            // Nothing can be stored without a "__JH__" header layer.
            MClayer jobHeader = GetJobHeaderLayer();
            if (jobHeader == null)
            {
                return false;
            }
            MCtext summary = jobHeader.GetText("__JX__");
            if (summary == null)
            {
                // A missing summary text is created with a fresh entity ID and appended to the
                // header layer only when create is set; otherwise false is returned.
                if (create)
                {
                    summary = new MCtext();
                    summary.ID = mcd.NextId();
                    jobHeader.texts.Add(summary);
                }
                else
                {
                    return false;
                }
            }
            // When an undo command is already open, the change joins it. Otherwise it is wrapped
            // in its own "Job.Summary" command and committed. In both cases the XML is written
            // before the header layer is set to a system layer.
            if (UndoRedoManager.IsCommandActive)
            {
                summary.str = data.GetFileXMLData("__JX__");
                jobHeader.SetToSystemLayer();
            }
            else
            {
                // you can only get into here from start drawing, or saving existing job.
                using (UndoRedoManager.Start("Job.Summary"))
                {
                    summary.str = data.GetFileXMLData("__JX__");
                    jobHeader.SetToSystemLayer();
                    UndoRedoManager.Commit();
                }
            }
            return true;
        }

        public bool CheckExtents()
        {
            bool result = true;
            // Extents are repaired only when both the width and the height are invalid. The result
            // is then false even when nothing is changed, as with two or more points.
            if (!mcd.MChead.IsValidWidth() && !mcd.MChead.IsValidHeight())
            {
                result = false;

                // No points: screen and job defaults. One point: the view is centred on it, with
                // defaults as the fallback if it cannot be read.
                if (GetPointCount() == 0)
                {
                    mcd.MChead.SetScreenAndJobDefaults();
                }
                else if (GetPointCount() == 1)
                {
                    MCfilept pt = GetFirstPoint();
                    if (pt != null)
                    {
                        mcd.MChead.CentreScreen(pt.GetPointW());
                    }
                    else
                    {
                        mcd.MChead.SetScreenAndJobDefaults();
                    }
                }
            }
            return result;
        }

        public void UnlinkTextEntity(DrawText hittext)
        {
            // Only XML texts that parse to a key annotation are changed. The stored XML is
            // rewritten with the link cleared and then copied into the file text, position
            // included.
            if (hittext.IsXML)
            {

                TextXML obj = TextXML.GetTextXML(hittext.TheText);
                if (obj != null && obj.IsKeyAnnotation())
                {
                    obj.SetLinked(false);

                    hittext.TheText = obj.GetStoredXMLData();
                    UpdateText(hittext);
                }
            }
        }
        public void UpdateText(Entity obj)
        {
            UpdateText(obj, false);
        }
        public void UpdateText(Entity obj, bool retainPosition)
        {
            // The file text is found by the entity's layer ID and then by matching entity ID;
            // nothing happens when either search fails.
            MClayer lay = mcd.GetMCLayer(obj.LayerID);
            if (lay != null)
            {
                for (int ix = 0; ix < lay.texts.Count; ix++)
                {
                    MCtext mcText = lay.texts[ix];
                    if (mcText.ID == obj.ID)
                    {
                        // A deleted entity removes its file text instead of updating it.
                        if (obj.Deleted)
                        {
                            lay.texts.RemoveAt(ix);
                            break;
                        }

                        // after a user, or other movement, the screen changes
                        // but not the mcd data till an update is requested.
                        // this is such of a button call such as Package.
                        DrawText text = (DrawText)obj;
                        if (retainPosition)
                        {
                            double east = mcText.e;
                            double north = mcText.n;
                            text.CopyTo(mcText);
                            mcText.e = east;
                            mcText.n = north;
                        }
                        else
                        {
                            text.CopyTo(mcText);
                        }
                        break;
                    }
                }
            }
        }
        public void UpdateMoveText(Entity obj)
        {
            MClayer lay = mcd.GetMCLayer(obj.LayerID);
            if (lay != null)
            {
                for (int ix = 0; ix < lay.texts.Count; ix++)
                {
                    MCtext mcText = lay.texts[ix];
                    if (mcText.ID == obj.ID)
                    {
                        // Only the insert point, passed through PointW, and the text type are
                        // copied; other text fields are left as they are. The entity must be a
                        // DrawTextBase.
                        DrawTextBase text = (DrawTextBase)obj;
                        PointW pw = new PointW(text.InsertEast, text.InsertNorth);
                        mcText.e = pw.e;
                        mcText.n = pw.n;
                        mcText.texttype = (ushort)text.TextType;

                        break;
                    }
                }
            }
        }
        public void UpdateLinePoints(Entity obj)
        {
            MClayer lay = mcd.GetMCLayer(obj.LayerID);
            if (lay != null)
            {
                for (int ix = 0; ix < lay.lines.Count; ix++)
                {
                    MCline mcln = lay.lines[ix];
                    if (mcln.ID == obj.ID)
                    {
                        // Entity vertex 0 becomes the line's from point and vertex 1 its to point.
                        mcln.from = obj.GetPointNo(0);
                        mcln.topt = obj.GetPointNo(1);

                        break;
                    }
                }
            }
        }
        public void UpdateArcPoints(Entity obj)
        {
            MClayer lay = mcd.GetMCLayer(obj.LayerID);
            if (lay != null)
            {
                for (int ix = 0; ix < lay.arcs.Count; ix++)
                {
                    MCarc mcarc = lay.arcs[ix];
                    if (mcarc.ID == obj.ID)
                    {
                        // The entity's vertex order is from, centre, to: vertex 0 is from, vertex
                        // 2 is to and vertex 1 is the centre.
                        mcarc.from = obj.GetPointNo(0);
                        mcarc.topt = obj.GetPointNo(2);
                        mcarc.centre = obj.GetPointNo(1);
                        break;
                    }
                }
            }
        }
        public void UpdateMoveImageText(Entity obj)
        {
            MClayer lay = mcd.GetMCLayer(obj.LayerID);
            // Only DrawImage entities are handled. Their insert point, rotation, height, text type
            // and text are copied, and the width string is stored in the justify field.
            if (lay != null && obj is DrawImage)
            {
                DrawImage text = (DrawImage)obj;
                for (int ix = 0; ix < lay.texts.Count; ix++)
                {
                    MCtext mcText = lay.texts[ix];
                    if (mcText.ID == text.ID)
                    {
                        mcText.e = text.InsertEast;
                        mcText.n = text.InsertNorth;
                        mcText.rot = text.Rotation;
                        mcText.ht = text.GetHeight();
                        mcText.justify = text.GetWidthString();
                        mcText.texttype = (ushort)text.TextType;
                        mcText.str = text.TheText;
                        break;
                    }
                }
            }
        }
        public void RemoveLinkedChildren(MClayer lay)
        {
            // only mark for deletion if in undo/redo mode
            if (UndoRedoManager.IsCommandActive)
            {
                // Linked child texts are only flagged deleted, not removed, and nothing at all
                // happens when no undo command is active.
                foreach (MCtext text in lay.texts)
                {
                    if (text.IsLinkedChild)
                    {
                        text.deleted = true;
                    }
                }
            }
        }
        public string AuditJobWorker(bool isTouchMeltaDexDGS)
        {
            string result = "";
            bool entDups = false;
            bool layDups = false;
            uint largestPointNo = 0;
            int count = 0;

            // System layers are audited first, then normal layers, so the ID scans that follow
            // skip any texts these steps flag as deleted.
            string existinglayers = AuditSystemLayers();
            AuditNormalLayers(isTouchMeltaDexDGS);
            long lastLayerID = GetLastLayerID(ref layDups);
            // The counters are set one past the highest IDs found. Example: entity 120 and layer
            // 15 give ResetIDs(121, 16). If repeats were seen, every entity is renumbered, and
            // layers are re-added only when the repeats were among layer IDs. Only the
            // system-layer audit messages are returned.
            long lastEntityID = GetLastEntityID(result, ref entDups, ref largestPointNo, ref count);

            // Reestablish the IdCounter to last ID.
            ResetIDs(lastEntityID + 1, lastLayerID + 1);

            if (layDups || entDups)
            {
                ResetAllIDs(layDups);
            }

            return existinglayers;
        }
        public string AuditSystemLayers()
        {
            StringBuilder messages = new StringBuilder();

            SortedList regLayers = new SortedList();

            // audit the queue for duplicates, remove problems.
            if (mcd != null && mcd.MClayerlist != null && mcd.MClayerlist.Count > 0)
            {
                foreach (MClayer lay in mcd.MClayerlist.Values)
                {
                    // The layer named exactly "__JH__" is forced to a system layer and turned off.
                    if (lay.name == "__JH__")
                    {
                        lay.system = true;
                        lay.on = 'n';
                    }
                    // Texts on internal layers are grouped: a linked parent starts a new group,
                    // after the previous group is checked, and linked children join it. A plain
                    // text closes any open group and is then checked on its own. Group strings and
                    // plain strings share one set of seen values, so a plain text that repeats a
                    // group's joined string is treated as a repeat.
                    if (MC_Constants.IsInternalLayer(lay.name))
                    {
                        bool found = false;
                        SortedList texts = new SortedList();
                        List<MCtext> linked = new List<MCtext>();

                        foreach (MCtext text in lay.texts)
                        {
                            if (text.deleted)
                                continue;

                            // NAV has no children, and parents can be empty for data/xml texts
                            if (text.IsLinkedParent)
                            {
                                // we are starting a new set. Process previous if any exist
                                messages.Append(ProcessAuditText(linked, texts));
                                found = true;
                                linked.Add(text);
                            }
                            else if (text.IsLinkedChild)
                            {
                                found = true;
                                linked.Add(text);
                            }
                            else
                            {
                                found = false;
                            }
                            if (!found)
                            {
                                messages.Append(ProcessAuditText(linked, texts));

                                // The first text with a given string is kept and later ones are
                                // flagged deleted.
                                if (!texts.ContainsKey(text.str))
                                {
                                    texts.Add(text.str, true);
                                }
                                else
                                {
                                    text.deleted = true;
                                    messages.Append("Del Dup Str lyr Attr, ");
                                }
                            }
                        }
                        // if XML will eat last structure, if DXF or other, is junk
                        // no harm done either way.
                        messages.Append(ProcessAuditText(linked, texts));
                    }
                    else if (MC_Constants.IsRangeLayer(lay.name))
                    {
                        SortedList texts = new SortedList();
                        // On range layers, texts not already deleted are deduplicated by string,
                        // keeping the first.
                        foreach (MCtext text in lay.texts)
                        {
                            if (text.deleted)
                                continue;
                            if (!texts.ContainsKey(text.str))
                            {
                                texts.Add(text.str, true);
                            }
                            else
                            {
                                text.deleted = true;
                                messages.Append("Del Dup Rnge lyr, ");
                            }
                        }

                    }
                    else if (!String.IsNullOrEmpty(lay.name) && !regLayers.ContainsKey(lay.name))
                    {
                        regLayers.Add(lay.name, true);
                    }
                }
            }


            // check for points in selection after file corruption.
            // allow for the rare case where the user deletes a lot of points out of
            // range colour 157, and leaves the selection. This also removes the layer.
            {
                bool foundOne = true;
                {
                    SortedList<long, string> lays = new SortedList<long, string>();

                    // Point Range Layers, ie selection.
                    foreach (MClayer lay in mcd.MClayerlist.Values)
                    {
                        if (MC_Constants.IsRangeLayer(lay.name))
                        {
                            // Only range layers for which GetPointsAndLayers_RangeLayer sets
                            // foundOne to true from the layer colour take part in this check.
                            MC_Constants.GetPointsAndLayers_RangeLayer(lay.colour, ref foundOne);
                            if (foundOne)
                            {
                                int lost = 0;
                                int total = 0;
                                foreach (MCtext text in lay.texts)
                                {
                                    if (text.deleted)
                                        continue;

                                    // Empty strings and strings of exactly two digits are not
                                    // counted.
                                    if (String.IsNullOrEmpty(text.str) || (text.str.Length == 2 && Char.IsDigit(text.str[0]) && Char.IsDigit(text.str[1])))
                                    { }
                                    else
                                    {
                                        if (!regLayers.ContainsKey(text.str)) lost++;
                                        total++;
                                    }
                                }
                                // if there are valid missing names, say that 2 of them are missing, not 1 or less
                                // and say that there are more than 50%.
                                if (total > 0 && lost > 1 && lost > total / 2)
                                {
                                    if (!lays.ContainsKey(lay.ID))
                                        lays.Add(lay.ID, lay.name);
                                }
                            }
                        }
                    }
                    // Removal waits until the scan is over, so the layer list is not changed while
                    // it is being enumerated.
                    if (lays.Count > 0)
                    {
                        foreach (long id in lays.Keys)
                        {
                            uint idx = (uint)id;
                            messages.Append("Point Sel Removed: " + lays[idx] + " (to many missing layers), ");
                            DeleteLayerFromList(idx);
                        }
                    }
                }
                {
                    SortedList<long, string> lays = new SortedList<long, string>();
                    // Point Selections
                    foreach (MClayer lay in mcd.MClayerlist.Values)
                    {
                        if (MC_Constants.IsRangeLayer(lay.name))
                        {
                            MC_Constants.GetPointsAndLayers_RangeLayer(lay.colour, ref foundOne);
                            if (foundOne)
                            {
                                int lost = 0;
                                int total = 0;
                                // A line whose two ends are the same point counts once, and any
                                // other line counts both ends. Integer division applies: 8
                                // references with 2 missing gives 2 > 8/5 = 1, so the range layer
                                // is removed.
                                foreach (MCline line in lay.lines)
                                {
                                    if (line.from == line.topt)
                                    {
                                        if (!mcd.IsMCPoint(line.from))
                                            lost++;
                                        total++;
                                    }
                                    else
                                    {
                                        if (!mcd.IsMCPoint(line.from))
                                            lost++;
                                        total++;
                                        if (!mcd.IsMCPoint(line.topt))
                                            lost++;
                                        total++;
                                    }
                                }
                                if (total > 0 && lost > 0 && lost > total / 5)
                                {
                                    if (!lays.ContainsKey(lay.ID))
                                        lays.Add(lay.ID, lay.name);
                                }
                            }
                        }
                    }
                    if (lays.Count > 0)
                    {
                        foreach (long id in lays.Keys)
                        {
                            uint idx = (uint)id;
                            messages.Append("Point Sel Removed: " + lays[idx] + " (missing points), ");
                            DeleteLayerFromList(idx);
                        }
                    }
                }
            }
            return messages.ToString();
        }
        private string ProcessAuditText(List<MCtext> Linked, SortedList layers)
        {
            // The group's strings are joined. The first time a joined string is seen it is
            // recorded, unless it looks like XML but does not parse, in which case the whole group
            // is flagged deleted. A joined string already seen also flags the whole group. An
            // empty join flags nothing. The list is emptied before returning, so the next group
            // starts fresh.
            if (Linked.Count == 0) return "";
            StringBuilder sbok = new StringBuilder();
            StringBuilder sb = new StringBuilder();
            bool bad = false;
            foreach (MCtext mctext in Linked)
            {
                sb.Append(mctext.str);
            }
            if (!String.IsNullOrEmpty(sb.ToString()))
            {
                if (!layers.ContainsKey(sb.ToString()))
                {
                    layers.Add(sb.ToString(), true);
                    if (MC_Constants.IsXML(sb.ToString()) && TextXML.GetTextXML(sb.ToString()) == null)
                    {
                        bad = true;
                        sbok.Append("Del Bad XML str attr, ");
                    }
                }
                else
                {
                    bad = true;
                    sbok.Append("Del Dup string attr, ");
                }

                if (bad)
                {
                    foreach (MCtext mctext in Linked)
                    {
                        mctext.deleted = true;
                    }
                }
            }
            Linked.Clear();
            return sbok.ToString();
        }
        public void AuditNormalLayers(bool isDGSTouch)
        {
            if (mcd != null)
            {
                SortedList used = new SortedList(64); // pointless, clean all up
                foreach (MClayer lay in mcd.MClayerlist.Values)
                {
                    // Only non-system layers have their colours normalised through
                    // GetConsoleLayerColour and their attributes checked.
                    if (!lay.system)
                    {
                        if (!used.ContainsKey(lay.name))
                        {
                            used.Add(lay.name, false);
                        }
                        else
                        {
                            used[lay.name] = true;
                        }

                        int colour = Utility.GetConsoleLayerColour(isDGSTouch, lay.colour); // preserver colours all layers > IsGood
                        if (colour != lay.colour) lay.colour = colour;
                        lay.CheckAllAttributes();
                    }
                }
                // Symbols are purged before point symbol numbers are recomputed, so each number is
                // looked up against the list as it stands after the purge.
                mcd.PurgeDuplicateSymbols();
                ResetAllSymbolIds();
            }
        }
        public void CopyAttributes(long toId, long parentId)
        {
            MClayer toLayer = GetLayer(toId);
            MClayer parentLayer = GetLayer(parentId);
            // Nothing changes unless both layers exist. The target then records the parent's ID
            // and name and takes its attributes.
            if (toLayer != null && parentLayer != null)
            {
                toLayer.ParentID = parentId;
                toLayer.parentname= parentLayer.name;
                toLayer.CopyAttributes(parentLayer);
            }
        }
        public void AddMCLayer(long id, MClayer lay)
        {
            // A layer with no parent becomes its own parent, by ID and by name, before it is
            // added.
            if (lay.ParentID == 0)
                lay.ParentID = id;

            if (String.IsNullOrEmpty(lay.parentname))
                lay.parentname = lay.name;

            mcd.AddUniqueLayerByName(id, lay);
        }
        /// <summary>
        /// Add current Layer to the status bar = maybe the only string that might need saving within a job
        /// </summary>
        /// <param name="layer"></param>
        public void SetCurrentLayer(string layer)
        {
            // A null or empty name is ignored, so the previous current layer stays.
            if (!String.IsNullOrEmpty(layer))
                mcd.currentlayer = layer;
        }

        public bool CreateDefaultLayerIfNotFound(LayerManager layerMng)
        {
            // When no "BASE" layer exists, it is created as a visible display layer with colour 15
            // and annotation on, and true is returned; an existing one returns its own IsOn state.
            MClayer lay = GetLayer("BASE");
            if (lay == null)
            {
                CreateNewLayerMCDAndDisplayList(layerMng, LayerTypes.Display, "BASE", false, false, 15, true);
                return true;
            }
            return lay.IsOn;
        }

        public long CreateNewLayerMCDAndDisplayList(LayerManager LayerMng, LayerTypes type, string name, bool pointsAndLayers, bool breakline, int colour, bool annotation)
        {
            return CreateNewLayerMCDAndDisplayList(LayerMng, type, name, pointsAndLayers, breakline, colour, annotation, true);
        }
        public long CreateNewLayerMCDAndDisplayList(LayerManager LayerMng, LayerTypes type, string name, bool pointsAndLayers, bool breakline, int colour, bool annotation, bool visible)
        {
            // layer as file, now produce layer as visual
            MClayer mcLayer = MClayer.CreateMClayer(GetMcd().IsUndoRedo, type, 0, true);
            mcLayer.annotate = annotation;
            Layer tlayer = null;

            if (type == LayerTypes.System)
            {
                tlayer = LayerMng.TheSystemLayers.CreateNewLayer(name, false, typeof(LayerTypeSystem));
                ((LayerTypeSystem)tlayer).SetColourToPointsAnd(pointsAndLayers);
            }
            else
            {
                // create a display layer that matches the file layer, and copy the details over.
                tlayer = LayerMng.TheLayers.CreateNewLayer(name, false, null);
                tlayer.MCBreakline = breakline;
                tlayer.MCColour = colour;
                tlayer.Annotate = annotation;

                mcLayer.breakline = breakline ? 'Y' : 'N';
                mcLayer.lwidth = tlayer.MCLinewidth;
                mcLayer.annotate = tlayer.Annotate;
            }

            mcLayer.ID = tlayer.ID;
            mcLayer.ParentID = tlayer.ParentID;
            mcLayer.SetNameAndDefaults(tlayer.LayerName);
            mcLayer.colour = tlayer.MCColour;


            // visible is applied after the layer is added; the list holds the same object, so the
            // 'n' still takes effect.
            AddMCLayer(mcLayer.ID, mcLayer); // add in correct order (ID), MCD follows drawing
            tlayer.SetPenThickness(dac.DcmMng.PaperScale, true, dac.IsDgs);

            if (!visible)
                mcLayer.on = 'n';

            return mcLayer.ID;
        }

        public void DeleteLayer(long id, SortedList annoEntityIDs)
        {
            // Entity IDs are gathered before Clear empties the layer, so callers can delete linked
            // annotations afterwards. The list entry is removed even when no file layer was found,
            // which is then a no-op.
            MClayer lay = mcd.GetMCLayer(id);
            if (lay != null)
            {
                if (annoEntityIDs != null)
                    lay.GetAllIDs(annoEntityIDs);
                lay.Clear();
            }
            DeleteLayerFromList(id);
        }
        public void DeleteLayerFromList(long id)
        {
            if (mcd.MClayerlist.ContainsKey(id))
            {
                mcd.MClayerlist.Remove(id);
            }
        }
        public void ShowHideLayer(long id, bool show)
        {
            MClayer lay = mcd.GetMCLayer(id);
            if (lay != null)
            {
                lay.on = show ? 'y' : 'n';
            }
        }
        public void ResetInternalLayers(LayerManager LayerMng)
        {
            for (int ix = 0; ix < LayerMng.TheLayers.Count; ix++)
            {
                // Internal display layers that fail IsValidInternalLayer are marked deleted and
                // their file layers are removed.
                if (LayerMng.TheLayers[ix].LayerInternal && !LayerMng.TheLayers[ix].IsValidInternalLayer())
                {
                    LayerMng.TheLayers[ix].Deleted = true;
                    DeleteLayer(LayerMng.TheLayers[ix].ID, null);
                }
            }
        }
        public void DeleteEmptyPolylineLayers(LayerManager LayerMng)
        {

            // called if user changes coding index file, and delete polylayer option selected.
            // in only called within DGS.
            // if nav etc, use other more definite ways. there are also to many possibilities of visibility of layers to consider.
            using (UndoRedoManager.Start("AuditObjects"))
            {
                // The "AuditObjects" command is closed with true only when at least one layer was
                // marked for deletion.
                UndoRedoManager.Close(DeleteLayers(LayerMng, true) > 0);
            }
        }
        /// <summary>
        /// returns the number of layers delected in this pass
        /// </summary>
        /// <param name="LayerMng"></param>
        /// <param name="emptyInternalLayers"></param>
        /// <returns></returns>
        public int DeleteLayers(LayerManager LayerMng, bool emptyInternalLayers)
        {
            // First pass: invalid internal layers are marked deleted, and a deleted layer that has
            // file data also marks its internal child layers. Second pass: file data is removed
            // for every deleted layer still present and their entity IDs are gathered. Linked
            // annotations for those IDs are deleted last. The return value counts marks made, not
            // file layers removed.
            int deletedCount = 0;
            if (LayerMng.TheLayers == null)
                return 0;

            // are the polyline layers empty ? if so they are only referenced for colour / lwidth etc
            // but not usefull - delete them.
            // may be other internal layers, empty at this level.

            for (int ix = 0; ix < LayerMng.TheLayers.Count; ix++)
            {
                Layer lay = LayerMng.TheLayers[ix];
                if (emptyInternalLayers && lay.LayerInternal && !lay.IsValidInternalLayer())
                {
                    lay.Deleted = true;
                    deletedCount++;
                }
                if (lay.Deleted && mcd.MClayerlist.ContainsKey(lay.ID))
                {
                    // if parent is deleted, delete all children
                    for (int ix2 = 0; ix2 < LayerMng.TheLayers.Count; ix2++)
                    {
                        if (LayerMng.TheLayers[ix2].ID != lay.ID &&
                            LayerMng.TheLayers[ix2].LayerInternal &&
                            LayerMng.TheLayers[ix2].ParentID == lay.ID)
                        {
                            LayerMng.TheLayers[ix2].Deleted = true;
                            deletedCount++;
                        }
                    }
                }
            }

            // do this first - in case of annotations removed in MCD data.

            SortedList annoEntityIDs = new SortedList();
            for (int ix = 0; ix < LayerMng.TheLayers.Count; ix++)
            {
                Layer lay = LayerMng.TheLayers[ix];
                if (lay.Deleted && mcd.MClayerlist.ContainsKey(lay.ID))
                {
                    DeleteLayer(lay.ID, annoEntityIDs);
                }
            }
            if (annoEntityIDs.Keys.Count > 0)
            {
                DeleteLinkedAnnotations(LayerMng, annoEntityIDs);
            }
            return deletedCount;
        }
        public bool CanDeleteLayer(LayerManager LayerMng, long layerID)
        {
            SortedList pointnos = new SortedList(128);
            // The layer manager lists the layer's point numbers, and the MCD decides from the
            // layer ID and that list.
            LayerMng.GetPointNosInLayer(layerID, pointnos);

            return mcd.CanDeleteLayer(layerID, pointnos);
        }
        public void CanDeletePoints(LayerManager LayerMng, SortedList<uint, bool> points, bool dgs)
        {
            // eg GNSS state points, and IsDGS, and not a valid DGS C & V line
            mcd.CanDeletePoints(points, dgs);
            // After the MCD's check has run over the same dictionary, each entry whose value is
            // true and that the layer manager allows to be deleted has its drawing entity flagged
            // deleted.
            foreach (uint point in points.Keys)
            {
                if (points[point] && LayerMng.CanPointDelete(point))
                {
                    Entity item = LayerMng.FindEntity(point);
                    if (item != null)
                    {
                        item.Deleted = true;
                    }
                }
            }
        }
        public void CopyLayersVisible(LayerManager LayerMng)
        {
            string useLayer = "";

            if (LayerMng.TheLayers != null)
            {
                for (int ix = 0; ix < LayerMng.TheLayers.Count; ix++)
                {
                    Layer layer = LayerMng.TheLayers[ix];
                    bool forcelayeractive = false;
                    // The first undeleted active layer is forced on, and its points are made
                    // visible whatever its on flag says. Other layers set their points' visibility
                    // from their on flag. A point listed on several layers ends with the value
                    // from the last one processed.
                    if (layer.Deleted) continue;

                    if (layer.Active && String.IsNullOrEmpty(useLayer))
                    {
                        useLayer = layer.LayerName;  // returned to status bar 
                        forcelayeractive = true;
                    }


                    MClayer lay = mcd.GetMCLayer(layer.ID);
                    if (lay != null)
                    {
                        if (forcelayeractive)
                            lay.on = 'y';
                        // points in layers.
                        int ix3;
                        for (ix3 = 0; ix3 < lay.points.Count; ix3++)
                        {
                            MCpoint mcpt = lay.points[ix3];
                            MCfilept fpt = mcd.GetFilePoint(mcpt.ptno);
                            if (fpt != null)
                            {
                                fpt.visible = (CurrentSettings.BooleanValue(lay.on) || forcelayeractive);
                            }
                        }
                    }
                }
            }
            // polyline dgs exception
            CopyLayersInternal(LayerMng, false);
        }

        public void SetAllLayerAttributes(LayerManager LayerMng)
        {
            string layerName = "";
            if (LayerMng.TheLayers != null)
            {
                for (int ix = 0; ix < LayerMng.TheLayers.Count; ix++)
                {
                    // An empty result leaves the previous name, so the last active layer wins;
                    // when none is active, an empty name is passed on.
                    string active = SetLayerAttributes(LayerMng.TheLayers[ix]);
                    if (!String.IsNullOrEmpty(active)) layerName = active;
                }
            }
            LayerMng.SetCurrentLayer(layerName);
        }
        public string GetCurrentLayer()
        {
            // Falls back to "BASE" when the job has no current layer stored.
            string layerName = "BASE";
            if (!String.IsNullOrEmpty(mcd.currentlayer))
            {
                return mcd.currentlayer;
            }
            return layerName;
        }

        public void SetAnnotationLayer(long id)
        {
            MClayer lay = mcd.GetMCLayer(id);
            if (lay != null)
                lay.RejectThisLayer = false;    // annotation layers must be valid.
        }
        /// <summary>
        /// returns layer name if this layer is active, null if not
        /// if there are several active layers, the LAST found will be the
        /// current active layer.
        /// </summary>
        /// <param name="lay"></param>
        /// <returns></returns>
        public string SetLayerAttributes(Layer lay)
        {
            // Deleted layers return null. A file layer is created with the display layer's ID when
            // missing; otherwise the display attributes are copied into the existing one. An
            // active layer returns its name and makes all of its points visible; otherwise point
            // visibility follows the file layer's on flag.
            string layerName = null;
            bool forcelayeractive = false;
            if (!lay.Deleted)
            {
                MClayer mclay = mcd.GetMCLayer(lay.ID);
                // create MC layer if none found. MCD Files are hard coded, not set up in MCDManager, althoug API's are.
                if (mclay == null)
                {
                    mclay = MClayer.CreateMClayer(GetMcd().IsUndoRedo, true);
                    mclay.ID = lay.ID;
                    lay.CopyAttributesTo(mclay);
                    mcd.AddUniqueLayerByName(mclay.ID, mclay);
                }
                else
                {
                    lay.CopyAttributesTo(mclay);
                }
                if (lay.Active && String.IsNullOrEmpty(layerName))
                {
                    layerName = lay.LayerName;  // returned to status bar 
                    forcelayeractive = true;
                }


                // points in layers.
                int ix;
                for (ix = 0; ix < mclay.points.Count; ix++)
                {
                    MCpoint mcpt = mclay.points[ix];
                    MCfilept fpt = mcd.GetFilePoint(mcpt.ptno);
                    if (fpt != null)
                    {
                        fpt.visible = (CurrentSettings.BooleanValue(mclay.on) || forcelayeractive);
                    }
                }
            }
            return layerName;
        }
        public void CopyEntities(MCD datain)
        {
            mcd.CopyEntities(datain);
        }

        // update all internal layers - though this is really polyline only
        // though it could happen for other types.
        public void CopyLayersInternal(LayerManager LayerMng)
        {
            // Passing true makes internal layers copy attributes and rename as well as follow
            // visibility.
            CopyLayersInternal(LayerMng, true);
        }
        public void CopyLayersInternal(LayerManager LayerMng, bool update)
        {
            if (LayerMng.TheLayers != null)
            {
                for (int ix = 0; ix < LayerMng.TheLayers.Count; ix++)
                {
                    Layer layInternal = LayerMng.TheLayers[ix];
                    // Only undeleted internal layers whose own file layer, parent file layer and
                    // parent display layer all exist are updated.
                    if (!layInternal.Deleted && layInternal.LayerInternal)
                    {
                        MClayer mclayInternal = mcd.GetMCLayer(layInternal.ID);

                        MClayer mclayParent = mcd.GetMCLayer(layInternal.ParentID);

                        Layer parentDisplay = LayerMng.GetLayerByID(layInternal.ParentID);


                        // update colour differences only.

                        if (mclayInternal != null && mclayParent != null && parentDisplay != null)
                        {
                            // When the recorded parent name no longer matches, the parent's
                            // attributes are copied but the internal layer's own Filled and Smooth
                            // flags are kept. Example: an internal layer with LayerFilled under a
                            // parent with neither flag still has LayerFilled afterwards.
                            if (update && mclayInternal.parentname != mclayParent.name)
                            {
                                MC_Constants.LayerAttributeEnum custom = (MC_Constants.LayerAttributeEnum)mclayInternal.attribute;
                                mclayInternal.parentname = mclayParent.name;
                                mclayInternal.CopyAttributes(mclayParent);
                                MC_Constants.LayerAttributeEnum newstyle = (MC_Constants.LayerAttributeEnum)mclayInternal.attribute;
                                if ((custom & MC_Constants.LayerAttributeEnum.LayerFilled) == MC_Constants.LayerAttributeEnum.LayerFilled)
                                    newstyle |= MC_Constants.LayerAttributeEnum.LayerFilled;
                                if ((custom & MC_Constants.LayerAttributeEnum.LayerSmooth) == MC_Constants.LayerAttributeEnum.LayerSmooth)
                                    newstyle |= MC_Constants.LayerAttributeEnum.LayerSmooth;
                                mclayInternal.attribute = (ushort)newstyle;
                            }
                            // The internal layer's file flag and display flag both follow the
                            // parent display layer's visibility.
                            bool layerIsVisible = parentDisplay.IsVisible;

                            mclayInternal.on = (layerIsVisible) ? 'Y' : 'N';
                            layInternal.IsVisible = layerIsVisible;

                            // The polyline parent name becomes "__PL__" plus the parent name, and
                            // matching display texts are renamed the same way. Hidden texts keep
                            // their own visibility.
                            if (update)
                                mclayInternal.SetPolylineParentLayerName("__PL__" + mclayParent.name);

                            foreach (Entity item in layInternal.Items)
                            {
                                if (!item.Deleted)
                                {
                                    // set the PL or whatever name it is for copy detection.
                                    if (item.GetType() == typeof(DrawText))
                                    {
                                        DrawText text = (DrawText)item;
                                        if (update && MC_Constants.IsAttribute("__PL__", text.TheText))
                                            text.TheText = "__PL__" + mclayParent.name;
                                        if (!text.IsHidden)
                                            text.Visible = layerIsVisible;
                                    }
                                    else
                                    {
                                        item.Visible = layerIsVisible;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        public bool UpdateLayerSymbol(LayerManager LayerMng, long layerid, int symbolid)
        {
            bool found = false;
            MClayer lay = GetLayer(layerid);
            if (lay != null)
            {
                // Both the file layer and the display layer store symbolid + 1, so index 0 becomes
                // linetype 1. The file layer is changed even when the display layer is missing,
                // but true is returned only when both exist.
                lay.ltype = symbolid + 1;
                Layer tlay = LayerMng.GetLayerByID(layerid);
                if (tlay != null)
                {
                    tlay.MCLinetype = symbolid + 1;
                    found = true;
                }
            }
            return found;
        }
        public void DeletePointIfUnused(LayerManager LayerMng, uint pointNo)
        {
            SortedList pointNos = new SortedList();
            // The list is seeded with just this point; the entity is deleted only when the list
            // still holds one entry after MCD's GetLineArcPoints has processed it.
            pointNos.Add(pointNo, true);

            mcd.GetLineArcPoints(pointNos, true);
            if (pointNos.Count == 1)
            {
                DeleteEntity(LayerMng, pointNo);
            }
        }
        public void DeleteEntity(LayerManager LayerMng, uint pointNo)
        {
            // A number with no drawing entity does nothing, because the overloads below ignore
            // null.
            DeleteEntity(LayerMng, LayerMng.FindEntity(pointNo));
        }
        public void DeleteEntity(LayerManager LayerMng, Entity data)
        {
            DeleteEntity(LayerMng, data, false);
        }
        public void DeleteEntity(LayerManager LayerMng, Entity data, bool forceDelete)
        {
            if (data != null)
            {
                SortedList<long, Entity> objects = new SortedList<long, Entity>();
                // The entity is deleted first and its runtime type is passed on, so only file
                // records of that kind are searched. It is disposed afterwards only if Final
                // returns true.
                data.Delete();
                objects.Add(data.ID, data);
                DeleteEntities(LayerMng, objects, forceDelete, data.GetType());
                foreach (long id in objects.Keys)
                {
                    Entity item = objects[id];
                    if (item != null && item.Final())
                    {
                        item.Dispose();
                    }
                }
            }
        }
        public void DeleteEntities(LayerManager LayerMng, SortedList<long, Entity> objects, bool forceDelete)
        {
            // typeof(Entity) makes DeleteEntities search points, lines, arcs and texts.
            DeleteEntities(LayerMng, objects, forceDelete, typeof(Entity));
        }
        public void RotateAllPoints(JaltaRa.PointD centre, double degrees)
        {
            // A zero rotation returns at once. Otherwise every file point is transformed about
            // centre, and lines and arcs follow because they refer to point numbers.
            if (SurveyMaths.issamebearing(degrees, 0))
                return;
            MatrixManager matrixMng = Platform.GetMatrixManager(centre.X, centre.Y, degrees, true);

            foreach (uint key in mcd.MCpointlist.Keys)
            {
                MCfilept fpt = mcd.MCpointlist[key];
                if (fpt != null)
                {
                    fpt.Transform(matrixMng);
                }
            }
        }
        public void MoveAllPoints(JaltaRa.PointD shift)
        {
            MoveAllPoints(shift.X, shift.Y);
        }
        public void MoveAllPoints(double shiftX, double shiftY)
        {
            // A zero shift on both axes returns at once; otherwise every file point is offset.
            if (SurveyMaths.iszero(shiftX) && SurveyMaths.iszero(shiftY))
                return;
            foreach (uint key in mcd.MCpointlist.Keys)
            {
                MCfilept fpt = mcd.MCpointlist[key];
                if (fpt != null)
                {
                    fpt.Offset(shiftX, shiftY);
                }
            }
        }
        public void DeletePoints(SortedList pointNumbers)
        {
            // After each removal the scan restarts, because RemoveAt shifts the later indices. A
            // layer is finished when a full pass reaches the end without a match. Each match is
            // removed from the layer and from the MCD point list.
            if (pointNumbers.Count == 0) return;
            foreach (MClayer moveLay in mcd.MClayerlist.Values)
            {
                bool found = true;
                while (found)
                {
                    int ix = 0;
                    for (ix = 0; ix < moveLay.points.Count; ix++)
                    {
                        MCpoint point = moveLay.points[ix];
                        if (pointNumbers.ContainsKey(point.ptno))
                        {
                            moveLay.points.RemoveAt(ix);
                            mcd.DeletePoint(point.ptno);
                            break;
                        }
                    }
                    if (ix >= moveLay.points.Count)
                        found = false;
                }
            }
        }
        public void DeleteLinesByPointNo(SortedList pointNumbers, bool allLayers)
        {
            if (pointNumbers.Count == 0) return;
            foreach (MClayer moveLay in mcd.MClayerlist.Values)
            {
                // A line goes when either end is in the set; internal layers are skipped unless
                // allLayers is set.
                if (!allLayers && moveLay.IsInternalLayer) continue;

                bool found = true;
                while (found)
                {
                    int ix = 0;
                    for (ix = 0; ix < moveLay.lines.Count; ix++)
                    {
                        MCline line = moveLay.lines[ix];
                        if (pointNumbers.ContainsKey(line.from) || pointNumbers.ContainsKey(line.topt))
                        {
                            moveLay.lines.RemoveAt(ix);
                            break;
                        }
                    }
                    if (ix >= moveLay.lines.Count)
                        found = false;
                }
            }
        }
        public void DeleteLines(SortedList<long, bool> objects)
        {
            // Only IDs whose value is true are removed, and internal layers are never touched, so
            // an entry with false keeps its line.
            if (objects.Count == 0) return;
            foreach (MClayer moveLay in mcd.MClayerlist.Values)
            {
                if (moveLay.IsInternalLayer) continue;
                bool found = true;

                while (found)
                {
                    int ix = 0;
                    for (ix = 0; ix < moveLay.lines.Count; ix++)
                    {
                        MCline line = moveLay.lines[ix];

                        if (objects.ContainsKey(line.ID) && objects[line.ID])
                        {
                            moveLay.lines.RemoveAt(ix);
                            break;
                        }
                    }
                    if (ix >= moveLay.lines.Count)
                        found = false;
                }
            }
        }
        public void DeleteArcsByPointNo(SortedList pointNumbers, bool allLayers)
        {
            // Only the from and to ends are tested; an arc whose centre alone is in the set stays.
            if (pointNumbers.Count == 0) return;
            foreach (MClayer moveLay in mcd.MClayerlist.Values)
            {
                if (!allLayers && moveLay.IsInternalLayer) continue;

                bool found = true;
                while (found)
                {
                    int ix = 0;
                    for (ix = 0; ix < moveLay.arcs.Count; ix++)
                    {
                        MCarc line = moveLay.arcs[ix];
                        if (pointNumbers.ContainsKey(line.from) || pointNumbers.ContainsKey(line.topt))
                        {
                            moveLay.arcs.RemoveAt(ix);
                            break;
                        }
                    }
                    if (ix >= moveLay.arcs.Count)
                        found = false;
                }
            }
        }
        public void DeleteArcs(SortedList<long, bool> objects)
        {
            // As in DeleteLines, only IDs whose value is true are removed, and internal layers are
            // skipped.
            if (objects.Count == 0) return;
            foreach (MClayer moveLay in mcd.MClayerlist.Values)
            {
                if (moveLay.IsInternalLayer) continue;
                bool found = true;

                while (found)
                {
                    int ix = 0;
                    for (ix = 0; ix < moveLay.arcs.Count; ix++)
                    {
                        MCarc line = moveLay.arcs[ix];

                        if (objects.ContainsKey(line.ID) && objects[line.ID])
                        {
                            moveLay.arcs.RemoveAt(ix);
                            break;
                        }
                    }
                    if (ix >= moveLay.arcs.Count)
                        found = false;
                }
            }
        }

        public void DeleteAllEntitiesByType(LayerManager LayerMng, Type entity)
        {
            // A null list with globalDelete removes every record of the given type from every
            // layer.
            DeleteEntities(LayerMng, null, true, entity, true);
        }
        public void DeleteEntities(LayerManager LayerMng, SortedList<long, Entity> objects, bool forceDelete, Type entity)
        {
            DeleteEntities(LayerMng, objects, forceDelete, entity, false);
        }
        public void DeleteEntities(LayerManager LayerMng, SortedList<long, Entity> objects, bool forceDelete, Type entityType, bool globalDelete)
        {
            // Returns at once on an empty list unless a global delete was requested.
            if ((objects == null || objects.Count == 0) && !globalDelete) return;

            foreach (MClayer moveLay in mcd.MClayerlist.Values)
            {
                // Points are matched by entity ID, not point number. Each goes when the delete is
                // global, or when it is listed and either forced or allowed by the layer manager.
                // A removed point also leaves the MCD point list.
                if (entityType == typeof(DrawPoint) || entityType == typeof(Entity))
                {
                    // look for points first, ie those stuck in a jumper
                    bool found = true;
                    while (found)
                    {
                        int ix = 0;
                        for (ix = 0; ix < moveLay.points.Count; ix++)
                        {
                            MCpoint point = moveLay.points[ix];
                            bool deleteMe = globalDelete;
                            if (!deleteMe)
                                deleteMe = objects.ContainsKey(point.ID) && (forceDelete || LayerMng.CanPointDelete(point.ptno));


                            if (deleteMe)
                            {
                                moveLay.points.RemoveAt(ix);
                                mcd.DeletePoint(point.ptno);
                                break;
                            }
                        }
                        if (ix >= moveLay.points.Count)
                            found = false;
                    }
                }

                // The list's IDs are copied with the value true, because the MCD line, arc and
                // text deletes take an ID-to-flag list.
                SortedList<long, bool> safeObjects = new SortedList<long, bool>();
                if (objects != null)
                {
                    foreach (long id in objects.Keys)
                    {
                        safeObjects.Add(id, true);
                    }
                }
                if (entityType == typeof(DrawLine) || entityType == typeof(Entity))
                    mcd.DeleteLines(moveLay, safeObjects, globalDelete);
                if (entityType == typeof(Draw2PointArc) || entityType == typeof(Entity))
                    mcd.DeleteArcs(moveLay, safeObjects, globalDelete);
                if (entityType == typeof(DrawText) || entityType == typeof(Entity))
                    mcd.DeleteTexts(moveLay, safeObjects, globalDelete);
            }
        }
        /// <summary>
        /// remove entities in DGS files, as part of loading, above 0
        /// </summary>
        /// <param name="LayerMng"></param>
        /// <param name="pointsInUse"></param>
        public SortedList RemoveDGSLatheEntitiesAboveZeroLine(LayerManager LayerMng, SortedList pointsInUse)
        {
            //	1)	Build a list of all points above zero from pointsinuse, by code
            SortedList removeedgePoints = new SortedList();
            // Points above 0.0005 north that are neither zero-coded nor cross-coded start in the
            // removal set. Arc centres are then taken out of it. Arcs are handled next, with ends
            // shifted onto the zero line or the arc split; then lines with exactly one end in the
            // set have that end moved to where the line meets the zero line. Whatever remains is
            // deleted along with any line or arc touching it, and the remaining set is returned.
            foreach (uint pointno in pointsInUse.Keys)
            {
                MCfilept pt = GetFilePoint(pointno);
                if (pt != null && !MC_Constants.IsDGSZeroCode(pt.code) && !MC_Constants.IsDGSPointCrossCode(pt.code) && pt.north > 0.0005)
                {
                    removeedgePoints.Add(pointno, true);
                }
            }

            //	2)	If Not empty
            if (removeedgePoints.Count > -1)
            {
                //		a) Remove all Circle centre points from removeedgepoints.
                SortedList<uint, bool> removeCirclePoints = GetAllCircleCentrePoints();
                foreach (uint removecirclepoint in removeCirclePoints.Keys)
                {
                    if (removeedgePoints.ContainsKey(removecirclepoint))
                        removeedgePoints.Remove(removecirclepoint);
                }

                // create lists split into lines and arcs../List A & List l
                //		c)	FOR EACH arc in all layers 
                ArrayList arcs = new ArrayList();
                ArrayList lines = new ArrayList();
                mcd.GetArcPoints(arcs, false);
                mcd.GetLinePoints(lines);

                // Arc numbers come in threes; the third is used as the centre, since the radius is
                // the distance from the first to the third.
                for (int ix_arcs = 0; ix_arcs < arcs.Count; ix_arcs += 3)
                {
                    if (arcs.Count > (ix_arcs + 2))
                    {
                        MCfilept filept1 = mcd.GetFilePoint((uint)arcs[ix_arcs]);
                        MCfilept filept2 = mcd.GetFilePoint((uint)arcs[ix_arcs + 1]);
                        MCfilept filept3 = mcd.GetFilePoint((uint)arcs[ix_arcs + 2]);
                        uint newPt1 = 0;
                        uint newPt2 = 0;
                        if (filept1 != null && filept2 != null && filept3 != null)
                        {
                            double rad = filept1.Distance(filept3);
                            // The full circle is intersected with the zero line, between x -1000
                            // and 1000, at tolerance 0.005. x1 picks the intersection with the
                            // smaller Y (index 1 on a tie) and x2 the other.
                            PointD[] cpsol = SurveyMaths.arc_line_intersection_points_to_array(new PointD(-1000, 0), new PointD(1000, 0), filept3.GetPointD(), rad, 0.005);
                            if (cpsol != null && cpsol.Length == 2)
                            {
                                int x1 = cpsol[1].Y > cpsol[0].Y ? 0 : 1;
                                int x2 = 1 - x1;
                                //       If Arc crosses y=0 line
                                bool arcTest1 = SurveyMaths.IsPointOnArc(filept1.GetPointD(), filept2.GetPointD(), filept3.GetPointD(), cpsol[x1].X, cpsol[x1].Y, false);
                                bool arcTest2 = SurveyMaths.IsPointOnArc(filept1.GetPointD(), filept2.GetPointD(), filept3.GetPointD(), cpsol[x2].X, cpsol[x2].Y, false);
                                // When neither intersection lies on the arc and all three points
                                // are above 0.001, the centre is put back in the removal set.
                                if (!arcTest1 && !arcTest2)
                                {
                                    if (filept3.north > 0.001 && filept1.north > 0.001 && filept2.north > 0.001 && !removeedgePoints.ContainsKey(filept3.ptno))
                                    {
                                        // if only the centre is not a valid cut, remove it from the set.
                                        removeedgePoints.Add(filept3.ptno, true);
                                    }
                                }
                                else if ((uint)arcs[ix_arcs] == (uint)arcs[ix_arcs + 1])//both need to be shifted
                                {
                                    x1 = cpsol[1].Y > cpsol[0].Y ? 0 : 1;
                                    x2 = 1 - x1;
                                    ShiftAndKeepPoint(filept2, cpsol[x2], pointsInUse, removeedgePoints);
                                    MClayer moveLay = null;
                                    MCarc mcarc = mcd.GetMCArcByPoints(new uint[] { (uint)arcs[ix_arcs], (uint)arcs[ix_arcs + 1], (uint)arcs[ix_arcs + 2] }, ref moveLay);
                                    if (mcarc != null)
                                    {
                                        mcd.AddMCPoint(ref newPt1, moveLay, cpsol[x1].X, cpsol[x1].Y, -10000f, false, 0, MC_Constants.DGS_CODE_JOIN_ANY);
                                        mcarc.from = newPt1;
                                        if (!pointsInUse.ContainsKey(newPt1))
                                            pointsInUse.Add(newPt1, true);
                                    }
                                }
                                else if (removeedgePoints.ContainsKey(filept1.ptno) && removeedgePoints.ContainsKey(filept2.ptno))
                                {
                                    ShiftAndKeepPoint(filept1, cpsol[x1], pointsInUse, removeedgePoints);
                                    ShiftAndKeepPoint(filept2, cpsol[x2], pointsInUse, removeedgePoints);
                                }
                                else if (removeedgePoints.ContainsKey(filept1.ptno))
                                {
                                    ShiftAndKeepPoint(filept1, cpsol[x1], pointsInUse, removeedgePoints);
                                }
                                else if (removeedgePoints.ContainsKey(filept2.ptno))
                                {
                                    ShiftAndKeepPoint(filept2, cpsol[x2], pointsInUse, removeedgePoints);
                                }
                                else // both are above, and arc crosses, it needs to be split at x0 1003,&1004
                                {
                                    MClayer moveLay = null;
                                    MCarc mcarc = mcd.GetMCArcByPoints(new uint[] { (uint)arcs[ix_arcs], (uint)arcs[ix_arcs + 1], (uint)arcs[ix_arcs + 2] }, ref moveLay);
                                    if (mcarc != null)
                                    {
                                        // When both ends are kept and the arc passes through both
                                        // crossings, it is replaced by two arcs. One goes from the
                                        // from point, about the centre, to the new x2 point; the
                                        // other goes from the new x1 point, about the centre, to
                                        // the to point.
                                        if (arcTest1 && arcTest2)
                                        {
                                            mcd.DeleteArc(moveLay, mcarc.ID);
                                            mcd.AddMCPoint(ref newPt1, moveLay, cpsol[x1].X, cpsol[x1].Y, -10000f, false, 0, MC_Constants.DGS_CODE_JOIN_ANY);
                                            mcd.AddMCPoint(ref newPt2, moveLay, cpsol[x2].X, cpsol[x2].Y, -10000f, false, 0, MC_Constants.DGS_CODE_JOIN_ANY);
                                            if (!pointsInUse.ContainsKey(newPt1))
                                                pointsInUse.Add(newPt1, true);
                                            if (!pointsInUse.ContainsKey(newPt2))
                                                pointsInUse.Add(newPt2, true);
                                            moveLay.AddArc(mcd.NextId(), -1, filept1.ptno, filept3.ptno, newPt2);
                                            moveLay.AddArc(mcd.NextId(), -1, newPt1, filept3.ptno, filept2.ptno);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //		d)	FOR EACH line in all layers 
                for (int ix_line = 0; ix_line < lines.Count; ix_line += 2)
                {
                    // Line numbers come in pairs; only lines with exactly one end in the removal
                    // set are changed.
                    if (lines.Count > (ix_line + 1))
                    {
                        MCfilept filept1 = mcd.GetFilePoint((uint)lines[ix_line]);
                        MCfilept filept2 = mcd.GetFilePoint((uint)lines[ix_line + 1]);
                        if (filept1 != null && filept2 != null)
                        {
                            //	A)	If both points are above zero, do nothing
                            // skip if both pts in the list.
                            if (!removeedgePoints.ContainsKey(filept1.ptno) || !removeedgePoints.ContainsKey(filept2.ptno))
                            {
                                //	B)	If one is below
                                if (removeedgePoints.ContainsKey(filept1.ptno) || removeedgePoints.ContainsKey(filept2.ptno))
                                //	    i)  	If one is below, calculate the intersection with zero X line and set to null
                                //	           (ie. it is a new point) 
                                {
                                    double east = 0;
                                    double north = 0;
                                    if (SurveyMaths.linesIntersect(filept1.east, filept1.north, filept2.east, filept2.north, -1000, 0, 1000, 0, ref east, ref north, true, true, true))
                                    {
                                        // just give it a new location, do nothing.
                                        if (removeedgePoints.ContainsKey(filept1.ptno))
                                        {
                                            filept1.SetPosition(east, north);
                                            removeedgePoints.Remove(filept1.ptno);
                                        }
                                        else
                                        {
                                            filept2.SetPosition(east, north);
                                            removeedgePoints.Remove(filept2.ptno);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }                               // next
                DeletePoints(removeedgePoints);
                DeleteLinesByPointNo(removeedgePoints, true);
                DeleteArcsByPointNo(removeedgePoints, true);
            }
            return removeedgePoints;
        }
        private void ShiftAndKeepPoint(MCfilept pt, PointD newpos, SortedList pointsInUse, SortedList pointsToDelete)
        {
            // The point is moved, marked as in use and taken out of the deletion set, so the final
            // deletion leaves it.
            pt.SetPosition(newpos);
            if (!pointsInUse.ContainsKey(pt.ptno))
                pointsInUse.Add(pt.ptno, true);
            if (pointsToDelete.ContainsKey(pt.ptno))
                pointsToDelete.Remove(pt.ptno);
        }

        public void RemoveDGSPointsNotInUse(LayerManager LayerMng, SortedList pointsInUse)
        {
            //	3)	Build a list of all points in MCpointlist by code (getallpoints) 
            SortedList allPoints = GetAllPoints();
            // Points that are neither zero-coded nor cross-coded, are not in use and are allowed
            // by the layer manager are deleted from layers and the point list.
            SortedList removeedgePoints = new SortedList();
            //	4)  Remove unused When code is NOT 0 and Point is not in pointsInUse
            foreach (uint pointno in allPoints.Keys)
            {
                MCfilept pt = GetFilePoint(pointno);
                if (pt != null &&
                !MC_Constants.IsDGSZeroCode(pt.code) &&
                !MC_Constants.IsDGSPointCrossCode(pt.code) &&
                !pointsInUse.ContainsKey(pointno) &&
                LayerMng.CanPointDelete(pointno))
                {
                    removeedgePoints.Add(pointno, true);
                }
            }
            if (removeedgePoints.Count > 0)
            {
                DeletePoints(removeedgePoints);
            }
        }
        public void RemoveDeletedEntities(LayerManager LayerMng)
        {
            RemoveDeletedEntities(LayerMng, false);
        }

        public void RemoveAllEntitiesbyLayer(LayerManager LayerMng, Layer stringLayer)
        {
            SortedList<long, Entity> objects = new SortedList<long, Entity>();
            LayerMng.RemoveAllEntitiesByLayer(objects, stringLayer);
        }

        public void RemoveDeletedEntities(LayerManager LayerMng, bool forceDelete)
        {
            // The layer manager reports its deleted entities. Their file records are removed even
            // where point deletion would normally be refused when forceDelete is set, and invalid
            // internal layers are cleared afterwards.
            SortedList<long, Entity> objects = new SortedList<long, Entity>();
            LayerMng.RemoveDeletedEntities(objects);
            DeleteEntities(LayerMng, objects, forceDelete);
            ResetInternalLayers(LayerMng);
        }
        public void RemoveDuplicateLinesArcs(string layername)
        {
            GetLayer(layername);

            List<MCline> linelist = new List<MCline>();
            foreach (long id in mcd.MClayerlist.Keys)
            {
                MClayer checklayer = mcd.MClayerlist[id];
                if (checklayer != null)
                {
                    foreach (MCline check in checklayer.lines)
                    {
                        linelist.Add(check);
                    }
                }
            }

            SortedList<long, bool> objects = new SortedList<long, bool>();
            if (linelist.Count > 0)
            {
                foreach (MCline line in linelist)
                {
                    MCfilept start = mcd.GetFilePoint(line.from);
                    MCfilept end = mcd.GetFilePoint(line.topt);

                    long checkid = line.ID;

                    // A line with a missing end point is marked for removal.
                    if (start == null || end == null)
                    {
                        if (!objects.ContainsKey(line.ID))
                        {
                            objects.Add(line.ID, true);
                        }
                        continue;
                    }

                    foreach (long id2 in mcd.MClayerlist.Keys)
                    {
                        MClayer checklayer = mcd.MClayerlist[id2];
                        if (checklayer != null)
                        {
                            foreach (MCline checkline in checklayer.lines)
                            {
                                if (checkid != checkline.ID)
                                {
                                    MCfilept checklinestart = mcd.GetFilePoint(checkline.from);
                                    MCfilept checklineend = mcd.GetFilePoint(checkline.topt);

                                    if (checklinestart != null && checklineend != null)
                                    {
                                        // Matches count in either direction. For a pair A and B,
                                        // processing A marks B false (kept) and A true (removed);
                                        // when B is processed later, A is already listed, so B
                                        // survives and A goes.
                                        if (start.IsSamePoint(checklinestart) && end.IsSamePoint(checklineend) ||
                                            start.IsSamePoint(checklineend) && end.IsSamePoint(checklinestart))
                                        {
                                            if (!objects.ContainsKey(checkline.ID))
                                            {
                                                objects.Add(checkline.ID, false);
                                            }
                                            if (objects.ContainsKey(line.ID)) break;
                                            objects.Add(line.ID, true);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (objects.Count > 0)
            {
                DeleteLines(objects);
            }
        }

        public void RemoveDuplicatePoints(string layername)
        {
            if (mcd == null)
                return;

            SortedList<uint, uint> duplicates = new SortedList<uint, uint>();

            foreach (long id in mcd.MClayerlist.Keys)
            {
                MClayer checklayer = mcd.MClayerlist[id];
                // Only points on non-rejected layers are checked, each against every file point by
                // east and north using issamepoint.
                if (checklayer != null && !checklayer.RejectThisLayer)
                {
                    foreach (MCpoint point in checklayer.points)
                    {
                        uint ptno = point.ptno;
                        MCfilept check = mcd.GetFilePoint(ptno);
                        if (check != null)
                        {
                            IEnumerator ienum = GetMCPointEnum();
                            MCfilept test = (ienum.MoveNext()) ? (MCfilept)ienum.Current : null;
                            while (test != null)
                            {
                                if (test.ptno != ptno)
                                {
                                    if (SurveyMaths.issamepoint(check.east, test.east) && SurveyMaths.issamepoint(check.north, test.north))
                                    {
                                        // A pair is stored as other point to scanned point only
                                        // when neither number is already a key. Example: points 3
                                        // and 8 in the same place, with 3 scanned first, store 8 →
                                        // 3; scanning 8 later finds key 8 and skips it. Lines and
                                        // arcs then move from 3 to 8, and 3 is deleted.
                                        if (!duplicates.ContainsKey(test.ptno) && !duplicates.ContainsKey(ptno))
                                        {
                                            duplicates.Add(test.ptno, ptno);
                                        }
                                    }
                                }
                                test = (ienum.MoveNext()) ? (MCfilept)ienum.Current : null;
                            }
                        }
                    }
                }
            }
            // Repointing and deletion run only when at least one pair is found.
            if (duplicates.Count > 0)
            {
                foreach (long id in mcd.MClayerlist.Keys)
                {
                    MClayer checklayer = mcd.MClayerlist[id];
                    if (checklayer != null)
                    {
                        foreach (uint key in duplicates.Keys)
                        {
                            uint val = duplicates[key];
                            bool changed = false;
                            if (checklayer.lines != null)
                            {
                                foreach (MCline line in checklayer.lines)
                                {
                                    if (line.ContainsPoint(val))
                                    {
                                        line.ChangePoint(val, key);
                                    }
                                }
                            }
                            if (!changed && checklayer.arcs != null)
                            {
                                foreach (MCarc arc in checklayer.arcs)
                                {
                                    if (arc.ContainsPoint(val))
                                    {
                                        arc.ChangePoint(val, key);
                                    }
                                }
                            }
                        }
                    }
                }

            }

            if (duplicates.Count > 0)
            {
                SortedList allfound = new SortedList();
                foreach (long id in mcd.MClayerlist.Keys)
                {
                    MClayer checklayer = mcd.MClayerlist[id];
                    if (checklayer != null)
                    {
                        foreach (uint key in duplicates.Keys)
                        {
                            uint val = duplicates[key];
                            bool changed = false;
                            if (checklayer.lines != null)
                            {
                                foreach (MCline line in checklayer.lines)
                                {
                                    if (line.ContainsPoint(val))
                                    {
                                        changed = true;
                                        if (allfound.ContainsKey(val)) break;
                                        allfound.Add(val, false);
                                        break;
                                    }
                                }
                            }
                            if (!changed && checklayer.arcs != null)
                            {
                                foreach (MCarc arc in checklayer.arcs)
                                {
                                    if (arc.ContainsPoint(val))
                                    {
                                        if (allfound.ContainsKey(val)) break;
                                        allfound.Add(val, false);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                {
                    // Each value, the point being replaced, is collected once and removed from
                    // every layer and the point list.
                    SortedList removeup = new SortedList();
                    foreach (uint key in duplicates.Keys)
                    {
                        uint val = duplicates[key];
                        if (!removeup.ContainsKey(val))
                        {
                            removeup.Add(val, false);
                        }
                    }
                    DeletePoints(removeup);
                }
            }
        }
        public void ChangeAllNonDGSEntitiesToLayer(string layername)
        {
            // Nothing happens when the target name is unknown.
            MClayer tolay = GetLayer(layername);
            if (tolay != null)
            {
                long newlayerid = tolay.ID;
                foreach (long id in mcd.MClayerlist.Keys)
                {
                    MClayer checklayer = mcd.MClayerlist[id];
                    // Entities are moved only from layers other than the target that are not
                    // rejected, not system, not DGS and not polyline layers. The same objects are
                    // appended to the target, and then the source lists are cleared.
                    if (newlayerid != checklayer.ID &&
                    !checklayer.RejectThisLayer &&
                    !checklayer.system &&
                    !MC_Constants.IsDGSLayer(checklayer.name) &&
                    !MC_Constants.IsPolyline(checklayer.name))
                    {
                        foreach (MCpoint point in checklayer.points)
                        {
                            tolay.points.Add(point);
                        }
                        checklayer.points.Clear();
                        foreach (MCline line in checklayer.lines)
                        {
                            tolay.lines.Add(line);
                        }
                        checklayer.lines.Clear();
                        foreach (MCarc arc in checklayer.arcs)
                        {
                            tolay.arcs.Add(arc);
                        }
                        checklayer.arcs.Clear();
                        foreach (MCtext text in checklayer.texts)
                        {
                            tolay.texts.Add(text);
                        }
                        checklayer.texts.Clear();
                    }
                }
            }
        }
        /// <summary>
        /// Moves a point into another layer
        /// </summary>
        /// <param name="ptno">the point number to change</param>
        /// <param name="newLayerID">the ID of the layer to move the point to</param>
        public void ChangeLayer(uint ptno, long newLayerID)
        {
            // The first layer other than the target that lists the point loses it, and the entry's
            // ID is kept. The point is then added to the target with that ID, or a new ID when
            // none was found or the ID was 0. If the target ID is not in the list, the point is
            // removed but not added anywhere.
            long oldid = 0;
            foreach (long id in mcd.MClayerlist.Keys)
            {
                MClayer checklayer = mcd.MClayerlist[id];
                if (newLayerID != checklayer.ID)
                {
                    MCpoint remove = null;
                    foreach (MCpoint pt in checklayer.points)
                    {
                        if (pt.ptno == ptno)
                        {
                            remove = pt;
                            oldid = pt.ID;
                            break;
                        }
                    }
                    if (remove != null)
                    {
                        checklayer.points.Remove(remove);
                        break;
                    }
                }
            }
            // add to new layer
            foreach (long id in mcd.MClayerlist.Keys)
            {
                MClayer checklayer = mcd.MClayerlist[id];
                if (newLayerID == checklayer.ID)
                {
                    checklayer.AddPoint((oldid == 0) ? mcd.NextId() : oldid, ptno, true);
                    break;
                }
            }
        }
        public bool ChangeLayer(LayerManager LayerMng, Entity currentEntity, int newix, bool select)
        {
            // The default settings purge the old file data and dispose the original at once.
            return ChangeLayer(LayerMng, currentEntity, newix, select, true);
        }
        public bool ChangeLayer(LayerManager LayerMng, Entity currentEntity, int newix, bool select, bool resetMCData)
        {
            return ChangeLayer(LayerMng, currentEntity, newix, select, resetMCData, true);
        }
        public bool ChangeLayer(LayerManager LayerMng, Entity currentEntity, int newix, bool select, bool resetMCData, bool disposeNow)
        {
            MCfilept filept = null;
            uint pointno = 0;
            Entity newitem = null; // take copy of original coding data
            // The copy is made by exact runtime type, so subclasses are not copied. A non-null
            // entity of another type still returns true without changing anything.
            if (currentEntity == null)
                return false;

            if (currentEntity.GetType() == typeof(DrawText))
            {
                newitem = new DrawText(dac,(DrawText)currentEntity);
            }
            else if (currentEntity.GetType() == typeof(DrawImage))
            {
                newitem = new DrawImage(dac, (DrawImage)currentEntity);
            }
            else if (currentEntity.GetType() == typeof(DrawPoint))
            {
                // A point's file record is captured before anything is deleted, and the copy keeps
                // the original entity ID.
                pointno = currentEntity.GetPointNo(0);
                filept = mcd.GetFilePoint(pointno);

                newitem = new DrawPoint(dac, (DrawPoint)currentEntity);
                newitem.ID = currentEntity.ID;
                newitem.UniqueAdd = true;
            }
            else if (currentEntity.GetType() == typeof(DrawLine))
            {
                newitem = new DrawLine(dac, (DrawLine)currentEntity);
            }
            else if (currentEntity.GetType() == typeof(Draw2PointArc))
            {
                newitem = new Draw2PointArc(dac, (Draw2PointArc)currentEntity);
            }
            if (newitem != null)
            {
                if (disposeNow && currentEntity.Final())
                {
                    currentEntity.Dispose();
                }

                // The purge removes the original's file records; the copy is then added to layer
                // index newix, flagged recent and selected as asked.
                if (resetMCData)
                {
                    RemoveDeletedEntities(LayerMng, true);
                }
                newitem.AddNewObject(newix, false, true);
                newitem.AddObjectToMCLayer(newix, -1);
                newitem.Selected = select;
                newitem.RecentEntry = true;
                // The captured file record is saved back under the same number, so the point's
                // file data is kept after the purge.
                if (newitem.GetType() == typeof(DrawPoint) && filept != null)
                {
                    mcd.SaveMCPoint(pointno, filept);
                }
            }
            return true;
        }
        public ArrayList ResetDGSZeroPointSymbols(bool fromDraw)
        {
            ArrayList list = new ArrayList();
            SortedList pointsWithCircle = GetLineArcPoints();

            // A symbol that is not found falls back to index 0.
            int joinSymbolID = GetSymbolIndex(MC_Constants.SymbolType.Symbol, MC_Constants.DGS_CODE_JOIN_ANY);
            if (joinSymbolID < 0) joinSymbolID = 0;
            int centreSymbolID = GetSymbolIndex(MC_Constants.SymbolType.Symbol, MC_Constants.DGS_CODE_POINT_CROSS);
            if (centreSymbolID < 0) centreSymbolID = 0;

            foreach (uint key in mcd.MCpointlist.Keys)
            {
                MCfilept point = mcd.MCpointlist[key];
                if (MC_Constants.IsDGSZeroCode(point.code)) // set symbol
                {
                    // Each zero-coded point is returned. It gets the join symbol, unless this run
                    // comes from drawing and the point is in the set from GetLineArcPoints, in
                    // which case it gets the cross symbol.
                    list.Add(point.ptno);
                    // set as multijoin only if its not used by a line, otherwise cross it
                    if (!fromDraw || !pointsWithCircle.ContainsKey(point.ptno))
                    {
                        point.SetSymbol(MC_Constants.DGS_CODE_JOIN_ANY, joinSymbolID);
                    }
                    else
                    {
                        point.SetSymbol(MC_Constants.DGS_CODE_POINT_CROSS, centreSymbolID);
                    }
                }
            }
            return list;
        }
        public SortedList<uint, bool> GetAllCircleCentrePoints()
        {
            // Each arc centre appears once, with the value false.
            SortedList<uint, bool> circlepts = new SortedList<uint, bool>(64);
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                foreach (MCarc arc in lay.arcs)
                {
                    if (!circlepts.ContainsKey(arc.centre))
                        circlepts.Add(arc.centre, false);
                }
            }
            return circlepts;
        }
        public ArrayList GetAllCirclePoints()
        {
            // Two entries per arc, from then centre, with repeats kept.
            ArrayList circlepts = new ArrayList();
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                foreach (MCarc arc in lay.arcs)
                {
                    circlepts.Add(arc.from);
                    circlepts.Add(arc.centre);
                }
            }
            return circlepts;
        }

        public void ResetArcCentrePointSymbols(string from, string to)
        {
            // Only arc centre points change. An empty from matches any code, otherwise the code
            // must match exactly. A missing target symbol falls back to index 0.
            SortedList<uint, bool> circlepts = GetAllCircleCentrePoints();
            if (circlepts.Count > 0)
            {
                int joinIndex = GetSymbolIndex(MC_Constants.SymbolType.Symbol, to);
                if (joinIndex < 0) joinIndex = 0;

                foreach (uint key in mcd.MCpointlist.Keys)
                {
                    if (circlepts.ContainsKey(key))
                    {
                        MCfilept point = mcd.MCpointlist[key];
                        if (point != null)
                        {
                            if (String.IsNullOrEmpty(from) || point.code == from)
                            {
                                point.SetSymbol(to, joinIndex);
                            }
                        }
                    }
                }
            }
        }
        public void ResetAllSymbolIds()
        {
            foreach (uint key in mcd.MCpointlist.Keys)
            {
                MCfilept point = mcd.MCpointlist[key];
                if (point != null)
                {
                    point.IsZeroPoint();
                    // The stored symbol number is the list index plus one, so an unknown code (-1)
                    // becomes 0. Example: a code at index 4 is stored as 5, and the point is
                    // written only when the value differs.
                    int symbol = GetSymbolIndex(MC_Constants.SymbolType.Symbol, point.code) + 1;
                    if (point.circle != symbol)
                    {
                        point.SetSymbol(point.code, symbol);
                    }
                }
            }
        }
        /// <summary>
        /// when a user deletes text, Annotation, delete linked entities
        /// </summary>
        /// <param name="annoEntityIDs"></param>
        public void DeleteLinkedAnnotations(LayerManager LayerMng, SortedList annoEntityIDs)
        {
            // A null or empty ID list returns at once. Otherwise the layer manager's linked
            // annotations for those IDs are deleted as texts, subject to its point rules.
            if (annoEntityIDs == null || annoEntityIDs.Keys.Count == 0) return;

            SortedList<long, Entity> linked = LayerMng.GetLinkedAnnotations(annoEntityIDs);
            if (linked.Count > 0)
            {
                DeleteEntities(LayerMng, linked, false, typeof(DrawText));
            }
        }

        public void UpdateTrianglePointNumbers(uint oldptno, uint newptno)
        {
            mcd.SurfaceMng.UpdateMCDTrianglePointNumbers(oldptno, newptno);
        }
        public MCSurface GetNaturalSurface()
        {
            // Matching against the configured name ignores case, and only surfaces in use qualify.
            // The first match is returned, or null.
            string name = PgmSet.GetGeneralSettings.NaturalSurfaceName;
            foreach (MCSurface surface in GetJobSurfaces())
            {
                if (surface.InUse && surface.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return surface;
                }
            }
            return null;
        }
        public int GetActiveSurfaceCount()
        {
            int count = 0;
            // A missing surface container or list counts as zero.
            if (mcd != null && mcd.SurfaceData != null && mcd.SurfaceData.SurfacesData != null)
            {
                foreach (MCSurface item in mcd.SurfaceData.SurfacesData)
                {
                    if (item.InUse)
                        count++;
                }
            }
            return count;
        }
        /// <summary>
        /// only if updating triangles for a single, know surface.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public MCSurface GetSurface(string name)
        {
            // An empty name gives null without searching.
            if (String.IsNullOrEmpty(name))
                return null;
            return mcd.SurfaceData.GetSurface(name);
        }
        public bool GetIsSurfaceActive()
        {
            if (mcd != null && mcd.SurfaceData != null && mcd.SurfaceData.SurfacesData != null)
            {
                // True as soon as one surface is in use.
                foreach (MCSurface item in mcd.SurfaceData.SurfacesData)
                {
                    if (item.InUse)
                        return true;
                }
            }
            return false;
        }
        public void ResetCurrentSurfaceTriangleMng()
        {
            mcd.CurrentSurfaceTriangleMng = null;
        }
        public void SetCurrentSurfaceTriangleMng(TriangleDataManager data)
        {
            mcd.CurrentSurfaceTriangleMng = data;
        }

        // manage visibility and state of surface
        public void SetSurfaceToPlot(string surfaceToPlot, bool cont, bool tri, bool single)
        {
            // Each surface's draw flags are saved before both are cleared. Only the named surface,
            // if in use, gets the requested contour and triangle flags. With single set, every
            // other surface is taken out of use as well.
            foreach (MCSurface cb in mcd.SurfaceData.SurfacesData)
            {
                cb.SaveDrawSettings();
                cb.DrawContours = cb.DrawTriangles = false;
                if (cb.InUse && cb.Name == surfaceToPlot)
                {
                    cb.DrawContours = cont;
                    cb.DrawTriangles = tri;
                }
                else if (single)
                {
                    cb.InUse = false;
                }
            }
        }
        public void RestoreSurfaceDrawSettings()
        {
            // Brings back the draw flags saved by SetSurfaceToPlot.
            foreach (MCSurface cb in mcd.SurfaceData.SurfacesData)
            {
                cb.RestoreDrawSettings();
            }
        }

        public void RenameSurfaceSelection(string oldName, string newName)
        {
            foreach (MCSurface cb in mcd.SurfaceData.SurfacesData)
            {
                // The selection name is checked first; the boundary name is renamed only when the
                // selection did not match.
                if (oldName == cb.SelectionData)
                    cb.SelectionData = newName;

                else if (oldName == cb.BoundaryData)
                    cb.BoundaryData = newName;
            }
        }
        public void RenameSurfacePoints(string oldName, string newName)
        {
            foreach (MCSurface cb in mcd.SurfaceData.SurfacesData)
            {
                cb.RenameSurfacePoints(oldName, newName);
            }
        }
        public ArrayList GetJobSurfaces()
        {
            // An empty surface container is created on first use.
            if (mcd.SurfaceData == null)
                mcd.SurfaceData = new MCSurfaces();
            return mcd.SurfaceData.SurfacesData;
        }
        public ArrayList GetJobSurfacesReadOnly()
        {
            int activeCount = 0;
            return GetJobSurfacesReadOnly(ref activeCount);
        }
        public ArrayList GetJobSurfacesReadOnly(ref int activeCount)
        {
            // make sure we have the 10 surfaces for all projects
            ListSurfaceTypesSelectionManager list = new ListSurfaceTypesSelectionManager(dac);
            list.LoadList();
            ArrayList jobSurfaces = mcd.GetSurfaces();
            // Surface names missing from the job are created when the job has no surfaces or its
            // count differs from the list. activeCount counts surfaces in use after that.
            if (jobSurfaces == null || list.Count != jobSurfaces.Count)
            {
                foreach (ListEntityBase le in list.TheList)
                {
                    if (!mcd.HasSurface(le.ShortName))
                    {
                        CreateNewJobSurface(le.ShortName);
                    }
                }
                jobSurfaces = mcd.GetSurfaces();
            }
            activeCount = 0;
            if (jobSurfaces != null)
            {
                foreach (MCSurface jobSurface in jobSurfaces)
                {
                    if (jobSurface.InUse)
                        activeCount++;
                }
            }
            return jobSurfaces;
        }
        /// <summary>
        /// Surface Managers need console start to exist, cannot be created PostLoad
        /// </summary>
        /// <param name="set"></param>
        public void CreateSurfaceManagers(CurrentSettings set)
        {
            mcd.CreateManagers(set);
        }
        /// <summary>
        /// use when user changes the available surfaces, that are not yet in use.
        /// </summary>
        /// <param name="name"></param>
        public void CreateNewJobSurface(string name)
        {
            // Colours are chosen by surface name and the lower-cased natural surface name, and
            // contour steps and draw flags are taken from the view settings.
            MCSurface mcSurface = new MCSurface(0, name, name,
                PgmSet.GetColourSettings.GetSurfaceColors(name, PgmSet.GetGeneralSettings.NaturalSurfaceName.ToLower()),
                PgmSet.GetViewSettings.MinorContourStep,
                PgmSet.GetViewSettings.MajorContourStep,
                PgmSet.GetViewSettings.DrawContours,
                PgmSet.GetViewSettings.DrawTriangles);

            mcd.SetSurface(mcSurface);
        }
        public void SetJobSurfaces(ArrayList surfaces)
        {
            foreach (MCSurface surf in surfaces)
            {
                mcd.SetSurface(surf);
            }
        }
        public bool UpdateJobSurface(string surface, string pointSelectionName, bool surfaceActive, bool external)
        {
            return UpdateJobSurface(surface, pointSelectionName, surfaceActive, external, false, false, false);
        }
        public bool UpdateJobSurface(string surface, string pointSelectionName, bool surfaceActive, bool external, bool allData, bool resetDeleted, bool resetVisible)
        {
            bool drawT = false;
            bool drawC = false;
            bool found = false;
            // The named surface gets the selection name, in-use state and all-data flag. An empty
            // selection without all data forces ExternalSource on; otherwise the flag passed in is
            // used. The global draw flags are only ever switched on here. Example: one in-use
            // surface drawing contours sets view DrawContours true and leaves DrawTriangles as it
            // was.
            foreach (MCSurface jobSurface in mcd.SurfaceData.SurfacesData)
            {
                if (jobSurface.Name == surface)
                {
                    jobSurface.SelectionData = pointSelectionName;  // from pointselections list
                    jobSurface.InUse = surfaceActive;
                    jobSurface.AllData = allData;

                    if (String.IsNullOrEmpty(pointSelectionName) && !allData)//sel mng BUG with no selection = null, or selection incorrectly reports null...
                        jobSurface.ExternalSource = true;
                    else
                        jobSurface.ExternalSource = external;

                    if (resetDeleted)
                        jobSurface.ResetDeletedTriangles();
                    found = true;
                }
                if (jobSurface.InUse)
                {
                    if (resetVisible)
                    {
                        jobSurface.DrawContours = true;
                        jobSurface.DrawTriangles = true;
                    }
                    if (jobSurface.DrawContours) drawC = true;
                    if (jobSurface.DrawTriangles) drawT = true;
                }
            }
            if (drawC)
                PgmSet.GetViewSettings.DrawContours = drawC;
            if (drawT)
                PgmSet.GetViewSettings.DrawTriangles = drawT;

            // An unknown name creates a new surface with the same settings, and false is still
            // returned.
            if (!found)
            {
                MCSurface mcSurface = new MCSurface(0, surface, surface,
                    PgmSet.GetColourSettings.GetSurfaceColors(surface, surface.ToLower()),
                    PgmSet.GetViewSettings.MinorContourStep,
                    PgmSet.GetViewSettings.MajorContourStep,
                    PgmSet.GetViewSettings.DrawContours,
                    PgmSet.GetViewSettings.DrawTriangles);

                mcSurface.InUse = surfaceActive;
                mcSurface.SelectionData = pointSelectionName;
                mcSurface.AllData = allData;
                if (String.IsNullOrEmpty(mcSurface.SelectionData) && !allData)
                    mcSurface.ExternalSource = true;
                mcd.SetSurface(mcSurface);
            }
            return found;
        }
        public uint[] FindNearestTriangle(double e, double n, bool visible, bool edge)
        {
            return mcd.FindNearestTriangle(e, n, visible, edge);
        }
        public Dictionary<uint, TrianglePointHeight> GetTriangleVolumePoints()
        {
            return mcd.GetTriangleVolumePoints();
        }
        public Dictionary<uint, TrianglePointHeight> GetTriangleBoundaryPoints()
        {
            return mcd.GetTriangleBoundaryPoints(null);
        }
        public Dictionary<uint, TrianglePointHeight> GetTriangleBoundaryPoints(string SurfaceName)
        {
            return mcd.GetTriangleBoundaryPoints(SurfaceName);
        }
        public ArrayList GetTriangleEdgeVertexList()
        {
            return mcd.GetTriangleEdgeVertexList(null);
        }
        public ArrayList GetTriangleEdgeVertexList(string SurfaceName)
        {
            return mcd.GetTriangleEdgeVertexList(SurfaceName);
        }
        public SortedList<uint, uint> RemoveMergeDuplicateTrianglePoints()
        {
            // Runs on the merged triangle manager, with the MCD surface manager passed in.
            return GetMergedTriangleMng().RemoveDuplicates(mcd.SurfaceMng);
        }

        public ArrayList GetTrianglePoints()
        {
            return mcd.GetTrianglePoints(null);
        }
        /// <summary>
        /// usefull for offset drawings, and point selection highlighting
        /// </summary>
        /// <returns data for all points and heights after MergeAndExtend</returns>
        public TriangleDataManager GetMergedTriangleMng()
        {
            return mcd.MergedTriangleMng;
        }
        /// <summary>
        /// used to test a point when surface pointselection button changed.
        /// </summary>
        /// <returns></returns>
        public ArrayList GetTrianglePoints(string SurfaceName)
        {
            return mcd.GetTrianglePoints(SurfaceName);
        }
        public ArrayList GetBreakLines(string SurfaceName)
        {
            return mcd.GetBreakLines(SurfaceName);
        }
        public void ClearTriangles(string name)
        {
            // Merged and temporary triangles are cleared first, then only the named surface's
            // triangles.
            mcd.ClearMergeOrTempTriangles();
            foreach (MCSurface cb in mcd.SurfaceData.SurfacesData)
            {
                if (name == cb.Name)
                {
                    cb.ClearTriangles();
                }
            }
        }
        // before a triangle rebuild
        public void ClearTriangles()
        {
            // Surfaces with an external source keep their triangles.
            mcd.ClearMergeOrTempTriangles();
            foreach (MCSurface cb in mcd.SurfaceData.SurfacesData)
            {
                if (!cb.ExternalSource)
                {
                    cb.ClearTriangles();
                }
            }
        }
        public void AddTrianglePoint(uint ptno)
        {
            mcd.SurfaceMng.AddTrianglePoint(ptno);
        }
        public bool HasTrianglePoint(uint ptno)
        {
            return mcd.SurfaceMng.HasTrianglePoint(ptno);
        }
        /// <summary>
        /// Checks for duplicates in contourable points not in selected surface, and reports them.
        /// </summary>
        public void GetDuplicateContourablePoints(ref ArrayList duplicates, string SurfaceName)
        {
            // Adds a wrapper for every triangle point of the surface that is contourable against
            // the null height.
            foreach (uint ptno in GetTrianglePoints(SurfaceName))
            {
                MCfilept point = mcd.MCpointlist[ptno];
                if (point != null && point.Contourable(PgmSet.NULLHeightWorld))
                {
                    duplic dup = new duplic(point);
                    duplicates.Add(dup);
                }
            }
        }

        //	only used with pointselection list , and graded - mergedtriangledata.
        // 2.5D only mode
        public TrianglePointHeight GetTrianglePointHeight(uint point)
        {
            return mcd.MergedTriangleMng.GetTrianglePointHeight(point);
        }
        public uint FindMergedTrianglePoint(double east, double north)
        {
            return mcd.MergedTriangleMng.FindTrianglePoint(east, north);
        }
        /// <summary>
        /// on commit surface boundary, find next available ID for surfaces.
        /// </summary>
        /// <returns></returns>
        public uint GetNextNewTrianglePointNumber()
        {
            // The highest point number plus 1000 is the lowest start passed to the merged triangle
            // manager, and the boundary numbering continues from its result. Example: highest
            // point 250 starts the search at 1250.
            uint highestPtNo = 0;
            mcd.GetHighestPointNo(ref highestPtNo);
            highestPtNo = mcd.MergedTriangleMng.NextNewTrianglePointNumber(highestPtNo+1000);
            return mcd.SurfaceData.GetNextBoundaryPointNumber(highestPtNo);
        }

        public int GetSymbolIndex(string type, string symbol)
        {
            // Any type text other than exactly "Symbol" is treated as a linestyle.
            MC_Constants.SymbolType symbolType = (type == "Symbol") ? MC_Constants.SymbolType.Symbol : MC_Constants.SymbolType.Linestyle;

            return GetSymbolIndex(symbolType, symbol);
        }
        public int GetSymbolIndex(MC_Constants.SymbolType func, string symbol)
        {
            // The result is the position in the list. Deleted entries are skipped but still take
            // up a position, names match ignoring case, and -1 means not found.
            int symbolIndex = -1;
            if (func == MC_Constants.SymbolType.Symbol && mcd.MCsymbollist.Count > 0)
            {
                for (int ix = 0; ix < mcd.MCsymbollist.Count; ix++)
                {
                    MCsymbol mcsym = (MCsymbol)mcd.MCsymbollist[ix];
                    if (!mcsym.Deleted && String.Compare(mcsym.name, symbol, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return ix;
                    }
                }
            }
            else if (func == MC_Constants.SymbolType.Linestyle && mcd.MClinestylelist.Count > 0)
            {
                for (int ix = 0; ix < mcd.MClinestylelist.Count; ix++)
                {
                    MCsymbol mcsym = (MCsymbol)mcd.MClinestylelist[ix];
                    if (!mcsym.Deleted &&
                    String.Compare(mcsym.name, symbol, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return ix;
                    }
                }
            }
            return symbolIndex;
        }
        public int Add_Point_Symbol_To_Drawing(string codeActual)
        {
            // The index is read after the attempt, so a symbol already in the job returns its
            // index and one that could not be found returns -1.
            Add_Symbol_To_Drawing(MC_Constants.SymbolType.Symbol, codeActual);
            return GetSymbolIndex(MC_Constants.SymbolType.Symbol, codeActual);
        }
        public bool Add_Symbol_To_Drawing(string type, string codeActual)
        {
            MC_Constants.SymbolType symbolType = (type == "Symbol") ? MC_Constants.SymbolType.Symbol : MC_Constants.SymbolType.Linestyle;
            return Add_Symbol_To_Drawing(symbolType, codeActual);
        }
        /// <summary>
        /// Add the symbol back into the userdata directory
        /// Also write the symbol to the Mcd Project File
        /// 
        /// When merging, we also have to check the merging project File.
        /// </summary>
        public bool Add_Symbol_To_Drawing(MC_Constants.SymbolType symkey, string codeActual)
        {
            // Returns true only when the code was missing from the job and was found in the user's
            // list and passed to SetSymbol; a code already in the job returns false. SetSymbol's
            // own result is not checked.
            bool symbolFound = false;

            // check the available existing symbols in the job already, and skip.
            string[] symbols = mcd.GetAllSymbols(symkey);
            if (symbols != null)
            {
                foreach (string symbol in symbols)
                {
                    if (!String.IsNullOrEmpty(symbol) && String.Compare(codeActual, symbol, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        symbolFound = true;
                        break;
                    }
                }
            }
            if (symbolFound)
            {
                symbolFound = false;
            }
            else
            {
                // add entry for existing drawing
                ListSymbolSelectionManager list = new ListSymbolSelectionManager(dac);
                list.LoadList(symkey, null, 1);
                foreach (ListEntityBase le in list.TheList)
                {
                    if (String.Compare(codeActual, le.ShortName, StringComparison.OrdinalIgnoreCase) == 0) // not the drawing directory version, but possibly the users
                    {
                        // update or add based upon the MCDManager call, which will scan for shortname.
                        SetSymbol(symkey, "Add", le);
                        symbolFound = true;
                        break;
                    }
                }
            }
            return symbolFound;
        }
        public int AddUpdateJobSymbol(MC_Constants.SymbolType type, ListEntityBase le)
        {
            string action = "Add";
            // An existing name is updated and marked as in the job; otherwise it is added. The
            // number of entries changed is returned.
            if (GetSymbolIndex(type, le.ShortName) > -1)
            {
                action = "Update";
                le.InJob = true;    // ensure in sync.
            }
            return SetSymbol(type, action, le);
        }
        public int SetSymbol(MC_Constants.SymbolType func, string action, ListEntityBase le)
        {
            int ok = 0;
            if (func == MC_Constants.SymbolType.Symbol)
            {
                // A symbol update reloads from file when the file exists, otherwise it only clears
                // the Deleted flag, and it does not add to the count.
                if (action == "Update")
                {
                    for (int ix = 0; ix < mcd.MCsymbollist.Count; ix++)
                    {
                        MCsymbol mcsym = (MCsymbol)mcd.MCsymbollist[ix];
                        if (String.Compare(mcsym.name, le.ShortName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (File.Exists(le.LongName))
                            {
                                mcsym.Update(le.LongName);
                            }
                            else
                            {
                                // every mcd has predefined symbols now, reset the delete to false, as the file is in use for this MCD
                                mcsym.Deleted = false;
                            }
                        }
                    }
                }
                else if (action == "Add")
                {
                    // A new symbol is added only when loading leaves it not deleted, and all point
                    // symbols are then reset. A job log line is written for symbols and linestyles
                    // alike, whatever the outcome.
                    MCsymbol mcsym = MCsymbol.CreateMCsymbol(mcd.IsUndoRedo);
                    mcsym.name = le.ShortName;
                    mcsym.Update(le.LongName);
                    if (!mcsym.Deleted) // no file, no db entry
                    {
                        ok++;
                        mcd.AddUniqueSymbol(func, mcsym);
                        mcd.ResetAllPointSymbols();
                    }
                }
                dac.JobLogMng.WriteLine("<SYM " + le.ShortName + ":" + le.LongName + "> " + action);
            }
            else if (func == MC_Constants.SymbolType.Linestyle)
            {
                // A linestyle update counts each match whose file exists, and a missing file only
                // clears Deleted. A new linestyle, unlike a new symbol, does not reset point
                // symbols.
                if (action == "Update")
                {
                    for (int ix = 0; ix < mcd.MClinestylelist.Count; ix++)
                    {
                        MCsymbol mcsym = (MCsymbol)mcd.MClinestylelist[ix];
                        // update what we have only.
                        if (String.Compare(mcsym.name, le.ShortName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (File.Exists(le.LongName))
                            {
                                mcsym.Update(le.LongName);
                                ok++;
                            }
                            else
                            {
                                // every mcd has predefined symbols now, reset the delete to false, as the file is in use for this MCD
                                mcsym.Deleted = false;
                            }
                        }
                    }
                }
                else if (action == "Add")
                {
                    MCsymbol mcsym = MCsymbol.CreateMCsymbol(mcd.IsUndoRedo);
                    mcsym.Update(le.LongName);
                    mcsym.name = le.ShortName;
                    if (!mcsym.Deleted)
                    {
                        ok++;
                        mcd.AddUniqueSymbol(func, mcsym);
                    }
                }
                dac.JobLogMng.WriteLine("<LIN " + le.ShortName + ":" + le.LongName + "> " + action);
            }
            return ok;
        }
        public MCsymbol GetSymbol(int ix)
        {
            return mcd.GetSymbol(ix);
        }
        public MCsymbol GetLinestyle(int ix)
        {
            MCsymbol symbol = null;
            // Out-of-range indexes, negative ones included, give null.
            if (ix < mcd.MClinestylelist.Count && ix > -1)
            {
                symbol = (MCsymbol)mcd.MClinestylelist[ix];
            }
            return symbol;
        }
        public int GetLinestyleIndexByName(string name)
        {
            return mcd.GetLinestyleIndexByName(name);
        }
        public string GetLinestyleName(int ix)
        {
            // Out-of-range indexes give an empty name.
            if (ix < mcd.MClinestylelist.Count && ix > -1)
            {
                return ((MCsymbol)mcd.MClinestylelist[ix]).name;
            }
            return "";
        }
        public int GetLinestyleCount()
        {
            return mcd.MClinestylelist.Count;
        }
    }
}
