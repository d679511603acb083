/*
 * Wraps one MCD job data object and keeps it in step with the drawing's LayerManager layers and
 * entities. The MCD holds numbered file points, layers of points, lines, arcs and texts, symbols,
 * line styles and surfaces, and MC layers and entities share IDs with the drawn ones. The
 * constructor takes program settings from the DrawAreaControl, and CreateMCD or SetMCD must supply
 * the MCD before most members run, since few of them check it for null. Saving runs
 * SaveMCDFile_Initial, then SaveMCDFile_Main, which leaves out the points and layers of rejected
 * layers. The audit, duplicate-removal and delete methods edit the MCD lists in place, and IDs are
 * renumbered where repeats show up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JaltaRa;
using CommonSettings;
using ControlBase;
using ControlManager;
using Base;
using File_MCD;
using ControlBase.CaldeLin;
using ControlBase.CaldeLin.TextInput;
using CommonSettings.Files;


namespace DrawTools
{
    public class MCDManager : IDisposable
    {
        /// <summary>
        /// Program settings taken from the draw area's application at construction; they supply
        /// point numbering, the null height, the file ID counter, and the view, general and colour
        /// settings.
        /// </summary>
        private CurrentSettings PgmSet;
        /// <summary>
        /// Owning draw area; used to build converters and list managers, to reach the job log, the
        /// paper scale and the DGS flag, and passed to new drawn entities.
        /// </summary>
        private DrawAreaControl dac;
        /// <summary>
        /// The job data being managed; null until CreateMCD or SetMCD runs, and null again after
        /// DestroyMcd or Dispose.
        /// </summary>
        private MCD mcd;

        /// <summary>
        /// Job header holding the point extents (mine, minn, maxe, maxn) and screen settings;
        /// reading it gives null while no MCD is held, but setting it needs one.
        /// </summary>
        public MCheader JobExtents
        {
            get
            {
                if (mcd == null)
                    return null;
                return mcd.MChead;
            }
            set { mcd.MChead = value; }
        }

        // ============= construction / dispose ==========================
        public MCDManager(DrawAreaControl dacin)
        {
            dac = dacin;
            PgmSet = dac.GetApp().PgmSet;
        }

        public void Dispose()
        {
            // The MCD is disposed before the references are cleared, so the job data is released
            // even though the field is set to null just after.
            DestroyMcd();
            PgmSet = null;
            dac = null;
            mcd = null;
        }
        // =============  Data  load/save  ==========================
        public void Reset()
        {
            // With an MCD, its content is cleared and point numbering restarts from the settings'
            // first point number; screen defaults and a forced new file ID follow, and both of
            // those do nothing without an MCD.
            if (mcd != null)
            {
                mcd.Reset();
                mcd.SetNextPointNo(PgmSet.SetFirstPointNumber());
            }
            SetScreenDefaults();
            SetFileID(true);
        }

        /// <summary>
        /// Replaces the held MCD without disposing the one held before, so the caller stays
        /// responsible for that one.
        /// </summary>
        public void SetMCD(MCD mcdin)
        {
            mcd = mcdin;
        }
        public void ResetIDs(long startID, long startLayerID)
        {
            if (mcd != null)
                mcd.ResetIDs(startID, startLayerID);
        }
        public void DestroyMcd()
        {
            if (mcd != null)
                mcd.Dispose();
            mcd = null;
        }
        public MCD CreateMCD(SerializationEventArgs e)
        {
            return CreateMCD(e, false);
        }
        /// <summary>
        /// Reuses the held MCD when there is one, clearing it unless merging and then loading the
        /// stream into it; otherwise a new MCD is built from the stream. Either way NewPointLists
        /// runs last and the held instance is returned, so the caller and this manager share the
        /// same object.
        /// </summary>
        public MCD CreateMCD(SerializationEventArgs e, bool mergeWithExisting)
        {
            PgmSet.ResetLowestPointNumber();
            if (mcd != null)
            {
                // Settings are attached again before Open so the load runs with the current ones.
                mcd.PgmSet = PgmSet;
                if (!mergeWithExisting)
                    mcd.Clear();
                mcd.Open(e);
            }
            else
            {
                mcd = new MCD(e, PgmSet, true);
            }
            mcd.NewPointLists();
            return mcd;
        }

        /// <summary>
        /// Stamps release, current layer name and point count into the MCD before writing.
        /// SetFileID(false) takes a file ID only when the current one is below 1000. On Save As the
        /// ID held at that point is returned and a new one is taken, so the MCD then written
        /// carries the new ID; other save types return 0. Example: fileID 1200 with SaveAs returns
        /// 1200, and the MCD takes the next value of the settings counter.
        /// </summary>
        public int SaveMCDFile_Initial(int release, string currentLayer, SerializationEventArgs e)
        {
            mcd.release = (ushort)release;
            mcd.currentlayer = currentLayer;
            mcd.filesizepoints = (uint)mcd.MCpointlist.Count;
            int count = 0;
            SetFileID(false);
            if (e.CurrentSaveType == SaveType.SaveAs)
            {
                count = mcd.fileID;
                SetFileID(true);
            }
            return count;
        }
        /// <summary>
        /// Write order matters: the head first, told how many points will be skipped, then points
        /// and symbols without the skipped ones, then each layer that is not rejected, then
        /// SaveFinal. Skipped points are those listed in rejected layers that the point list also
        /// holds.
        /// </summary>
        public void SaveMCDFile_Main()
        {
            SortedList skipPoints = new SortedList();
            GetRejectedPointNos(skipPoints);
            mcd.WriteHead(skipPoints.Count);
            mcd.SavePointsAndSymbols(skipPoints);
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                if (!lay.RejectThisLayer)
                    mcd.WriteLayer(lay, 1024, 512, "__IMG__");
            }
            mcd.SaveFinal();
        }

        /// <summary>
        /// A missing MCD is treated as a small job.
        /// </summary>
        public bool IsSmallJob()
        {
            return (mcd == null || mcd.IsSmallJob());
        }

        /// <summary>
        /// Counts point entries in layers that are neither rejected nor empty; a point number
        /// listed in two such layers counts twice, since entries rather than distinct numbers are
        /// counted.
        /// </summary>
        public int GetValidPointCount()
        {
            int cnt = 0;
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                if (!lay.RejectThisLayer && !lay.IsEmpty(false))
                {
                    foreach (MCpoint p in lay.points)
                        cnt++;
                }
            }
            return cnt;
        }
        /// <summary>
        /// A layer counts as content if it has texts or any point whose code is not in the skip
        /// list.
        /// </summary>
        public bool IsFileEmpty(string[] skipCodes)
        {
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                if (lay.RejectThisLayer) continue;
                // Without skip codes, a layer's own IsEmpty check decides, and the first
                // non-rejected, non-empty layer ends the search with false.
                if (skipCodes == null || skipCodes.Length == 0)
                {
                    if (lay.IsEmpty(false)) continue;
                    return false;
                }
                if (lay.IsEmpty(false)) continue;
                int count = 0;
                foreach (MCpoint p in lay.points)
                {
                    // A point with no valid file point has no code to match, so it counts as
                    // content.
                    MCfilept fpt = this.GetFilePoint(p.ptno);
                    bool skip = false;
                    if (fpt != null)
                    {
                        foreach (string c in skipCodes)
                        {
                            // Codes match ignoring case: skip code "stn" skips a point coded
                            // "STN".
                            if (String.Compare(c, fpt.code, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                skip = true;
                                break;
                            }
                        }
                    }
                    if (!skip)
                        count++;
                }
                if (lay.texts.Count > 0 || count > 0)
                    return false;
            }
            // Reached when every layer is rejected, empty, or holds only skipped points and no
            // texts; also reached when the MCD has no layers.
            return true;
        }

        /// <summary>
        /// Writes height only for a valid file point whose height the MCD accepts; otherwise
        /// returns false and leaves the caller's value as it was.
        /// </summary>
        public bool GetPointAttribute(uint pointNo, ref Single height)
        {
            MCfilept fpt = mcd.GetFilePoint(pointNo);
            if (fpt != null && mcd.HeightValid(fpt))
            {
                height = fpt.height;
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

        /// <summary>
        /// Unlike HeightValid, which defers to the MCD, this compares the height with the settings'
        /// null height using the survey same-point tolerance; a match means the point has no
        /// height.
        /// </summary>
        public bool IsHeightValid(MCfilept pt)
        {
            if (SurveyMaths.issamepoint((double)pt.height, (double)PgmSet.NULLHeightWorld))
                return false;
            return true;
        }

        // ===========================================================
        public UInt32 GetFilePoint(uint pointNo, ref PointD coords)
        {
            MCfilept fpt = GetFilePoint(pointNo);
            if (fpt != null)
            {
                coords.Copy(fpt.GetPointD());
                return fpt.ptno;
            }
            return 0;
        }
        /// <summary>
        /// Only text that parses as an unsigned 32-bit number is looked up, so "12a", "-5" or an
        /// empty string give null.
        /// </summary>
        public MCfilept GetFilePoint(string pointNo)
        {
            if (!string.IsNullOrEmpty(pointNo))
            {
                UInt32 no = 0;
                if (UInt32.TryParse(pointNo, out no))
                    return GetFilePoint(no);
            }
            return null;
        }
        /// <summary>
        /// MCD lookups are filtered by IsValid, so a number whose file point exists but is not
        /// valid still gives null.
        /// </summary>
        public MCfilept GetFilePoint(uint pointNo)
        {
            MCfilept filePoint = mcd.GetFilePoint(pointNo);  // Internal use only when working with scanned points
            if (filePoint != null && filePoint.IsValid())
                return filePoint;
            return null;
        }
        /// <summary>
        /// Returns null when no entry is non-zero. Lookups come straight from the MCD without the
        /// IsValid filter, so slots in the returned array can be null.
        /// </summary>
        public MCfilept[] GetFilePoints(uint[] pointNos)
        {
            int count = 0;
            foreach (uint ptno in pointNos)
                if (ptno > 0) count++;
            if (count == 0) return null;

            MCfilept[] points = new MCfilept[count];
            for (int i = 0; i < count; i++)
            {
                points[i] = mcd.GetFilePoint(pointNos[i]);
            }
            return points;
        }

        /// <summary>
        /// Same test as GetFilePoint(uint), returning only whether a valid point was found.
        /// </summary>
        public bool IsFilePoint(uint pointNo)
        {
            MCfilept filePoint = mcd.GetFilePoint(pointNo);  // Internal use only when working with scanned points
            if (filePoint != null && filePoint.IsValid())
                return true;
            return false;
        }

        /// <summary>
        /// Gives the first point in the point list's enumeration order, or null when there are no
        /// points.
        /// </summary>
        public MCfilept GetFirstPoint()
        {
            IEnumerator mcpts = GetMCPointEnum();
            if (!mcpts.MoveNext())
                return null;
            return (File_MCD.MCfilept)mcpts.Current;
        }

        public SortedList GetAllPoints()
        {
            return GetAllPoints(true);
        }

        /// <summary>
        /// Keys are point numbers and values are true; SortedList keeps them ascending, and the
        /// ContainsKey guard avoids Add throwing on a repeated key. With includetext false, a point
        /// coded "text" in any case is kept only if it is contourable or its IsHeightValid check
        /// against the null height passes.
        /// </summary>
        public SortedList GetAllPoints(bool includetext)
        {
            SortedList pointNos = new SortedList(128);
            foreach (MCfilept fpt in this.mcd.MCpointlist.Values)
            {
                if (!pointNos.ContainsKey(fpt.ptno))
                {
                    if (includetext || String.Compare("text", fpt.code, StringComparison.OrdinalIgnoreCase) != 0)
                        pointNos.Add(fpt.ptno, true);
                    else if (fpt.Contourable() || fpt.IsHeightValid((double)PgmSet.NULLHeightWorld))
                        pointNos.Add(fpt.ptno, true);
                }
            }
            return pointNos;
        }

        /// <summary>
        /// Matches the code with ==, so unlike the other code filters here it is case-sensitive:
        /// "STN" does not match "stn".
        /// </summary>
        public SortedList GetAllPoints(string code)
        {
            SortedList pointNos = new SortedList(128);
            foreach (MCfilept fpt in this.mcd.MCpointlist.Values)
            {
                if (fpt.code == code)
                {
                    if (!pointNos.ContainsKey(fpt.ptno))
                        pointNos.Add(fpt.ptno, true);
                }
            }
            return pointNos;
        }

        /// <summary>
        /// Each point is added once, at the first code in codes that equals its code exactly, and
        /// later codes are not checked for it.
        /// </summary>
        public SortedList GetAllPoints(string[] codes)
        {
            SortedList pointNos = new SortedList(128);
            foreach (MCfilept fpt in this.mcd.MCpointlist.Values)
            {
                foreach (string code in codes)
                {
                    if (fpt.code == code)
                    {
                        if (pointNos.ContainsKey(fpt.ptno))
                            break;
                        pointNos.Add(fpt.ptno, true);
                        break;
                    }
                }
            }
            return pointNos;
        }
        /// <summary>
        /// Starts from every point number, then hands the set to mcd.GetLineArcPoints, whose
        /// handling with the true flag decides what the returned set holds.
        /// </summary>
        public SortedList GetLineArcPoints()
        {
            SortedList pointNos = new SortedList(this.mcd.MCpointlist.Count);
            foreach (MCfilept fpt in this.mcd.MCpointlist.Values)
            {
                if (!pointNos.ContainsKey(fpt.ptno))
                    pointNos.Add(fpt.ptno, true);
            }
            mcd.GetLineArcPoints(pointNos, true);
            return pointNos;
        }

        /// <summary>
        /// Passes every point number to mcd.UpdatePointExtents, which changes the header, then
        /// copies the header's lower-left corner (mine, minn) into bl and upper-right corner (maxe,
        /// maxn) into tr when they are given.
        /// </summary>
        public SortedList GetLineWorkExtents(PointD bl, PointD tr)
        {
            SortedList pointNos = new SortedList(128);
            foreach (MCfilept fpt in this.mcd.MCpointlist.Values)
            {
                if (!pointNos.ContainsKey(fpt.ptno))
                    pointNos.Add(fpt.ptno, true);
            }
            mcd.UpdatePointExtents(null, false, pointNos);
            if (bl != null)
                bl.Copy(mcd.MChead.mine, mcd.MChead.minn);
            if (tr != null)
                tr.Copy(mcd.MChead.maxe, mcd.MChead.maxn);
            return pointNos;
        }
        /// <summary>
        /// Only Draw2PointArc entities give a result. The from, to and centre point numbers are
        /// looked up with the MCD's valid-only search, and the ArcD is built in that same order.
        /// </summary>
        public JaltaRa.ArcD GetArcD(Entity item)
        {
            if (item is Draw2PointArc)
            {
                Draw2PointArc arc = (Draw2PointArc)item;
                MCfilept[] ep = mcd.GetFilePointsValidOnly(new uint[] {arc.GetPointNo(Tool.ARC_FROM),
                    arc.GetPointNo(Tool.ARC_TO),arc.GetPointNo(Tool.ARC_CENTRE)});
                if (ep != null)
                    return new ArcD(ep[0].GetPointD(), ep[1].GetPointD(), ep[2].GetPointD());
            }
            return null;
        }
        public MCfilept[] GetArcFromPointOnEdge(double x, double y)
        {
            return mcd.GetArcFromPointOnEdge(x, y);
        }
        /// <summary>
        /// A zero third number means there is no centre point, so the two-point lookup serves
        /// lines; otherwise all three slots are filled, as for arcs. filePoints must have room for
        /// two or three entries, and its slots are written through ref.
        /// </summary>
        public int GetMCPointVertices(uint[] ptNos, MCfilept[] filePoints)
        {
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

        /// <summary>
        /// Point 0, or a missing or invalid point, leaves east and north unchanged, so callers must
        /// preset them.
        /// </summary>
        public void GetPointCoords(uint pointNo, ref double east, ref double north)
        {
            if (pointNo != 0)
            {
                MCfilept pt = mcd.GetFilePoint(pointNo);
                if (pt != null && pt.IsValid())
                {
                    east = pt.east;
                    north = pt.north;
                }
            }
        }
        /// <summary>
        /// Fills the path point's coordinates in place from its file point; point 0 or an invalid
        /// point leaves them as they were.
        /// </summary>
        public void GetPointCoords(MCpathEntityPoint pathPoint)
        {
            if (pathPoint.ptno != 0)
            {
                MCfilept pt = this.mcd.GetFilePoint(pathPoint.ptno);
                if (pt != null && pt.IsValid())
                {
                    pathPoint.east = pt.east;
                    pathPoint.north = pt.north;
                }
            }
        }

        /// <summary>
        /// Reset places the enumerator before the first element, so callers must call MoveNext
        /// before reading Current.
        /// </summary>
        public IEnumerator GetMCPointEnum()
        {
            IEnumerator enumer = (IEnumerator)this.mcd.MCpointlist.Values.GetEnumerator();
            enumer.Reset();
            return enumer;
        }

        public int GetPointCount()
        {
            return mcd.MCpointlist.Count;
        }
        //============== methods for getting world data from raw data =====
        public void GetLostPoints(SortedList pointNos)
        {
            mcd.GetLostPoints(pointNos);
        }

        public UInt32 FindMCPoint(PointDuplicates deltaIn, double e, double n, bool visible)
        {
            return mcd.FindMCPoint(deltaIn, e, n, visible);
        }
        /// <summary>
        /// The height-aware search is used only when the MCD accepts h as a height; otherwise the
        /// plan position alone decides.
        /// </summary>
        public UInt32 FindMCPoint(PointDuplicates deltas, double e, double n, double h)
        {
            if (this.mcd.HeightValid(h))
                return mcd.FindMCPoint(deltas, e, n, h, true);
            return mcd.FindMCPoint(deltas, e, n, true);
        }
        public UInt32 FindMCPoint(PointDuplicates deltas, double e, double n)
        {
            return mcd.FindMCPoint(deltas, e, n, true);
        }
        /// <summary>
        /// Same height rule as above, with no duplicate tolerances passed.
        /// </summary>
        public UInt32 FindMCPoint(double e, double n, double h)
        {
            if (this.mcd.HeightValid(h))
                return mcd.FindMCPoint(null, e, n, h, true);
            return mcd.FindMCPoint(null, e, n, true);
        }
        public UInt32 FindMCPoint(double e, double n)
        {
            return mcd.FindMCPoint(null, e, n, true);
        }
        public UInt32 FindMCPoint(PointD pt)
        {
            return mcd.FindMCPoint(pt);
        }

        public UInt32 FindMCPointInternal(double e, double n)
        {
            return mcd.FindMCPointInternal(e, n);
        }

        public UInt32 FindFirstMCPoint(string code)
        {
            return mcd.FindFirstMCPoint(code, true);
        }

        public UInt32[] FindNearestMCPoints(double e, double n, bool visible, int count)
        {
            return mcd.FindNearestMCPoints(e, n, visible, count);
        }
        public UInt32 FindNearestMCPoint(double e, double n, bool visible, UInt32[] exclusions)
        {
            return mcd.FindNearestMCPoint(e, n, visible, exclusions);
        }

        /// <summary>
        /// Returns the listed point nearest e and n; a listed number with no file point is skipped,
        /// and ix is the position of the key in the list.
        /// </summary>
        public UInt32 FindNearestMCPoint(double e, double n, SortedList snapPoints)
        {
            // The starting distance is very large, so any point nearer than 999999999 replaces it.
            // If no key has a file point, ix stays 0 and the first key in the list is returned.
            // Example: keys 5, 8 and 12 with 12 nearest give ix 2, and 12 is returned.
            double dist = 999999999.0;
            int ix = 0, ptcnt = 0;
            foreach (uint ptno in snapPoints.Keys) /*point numbers*/
            {
                MCfilept fpt = mcd.GetFilePoint(ptno);
                if (fpt != null)
                {
                    double d1 = SurveyMaths.distance(e, n, fpt.east, fpt.north);
                    if (d1 < dist)
                    {
                        dist = d1;
                        ix = ptcnt;
                    }
                }
                // Counted for every key, found or not, so ix matches the key's position for
                // GetKey.
                ptcnt++;
            }
            // ix is the list position of the nearest found key; an empty list gives 0.
            if (snapPoints.Count == 0)
                return 0;
            return (UInt32)snapPoints.GetKey(ix);
        }

        public MCtext GetText(long layerid, long id)
        {
            return mcd.GetText(layerid, id);
        }

        public MCarc GetArc(long layerid, long id)
        {
            return mcd.GetArc(layerid, id);
        }

        //================= debug dump file ===============
        public void Dump(bool cut, string menu, string layername)
        {
        }
        // ===============  Java file methods  ==========================
        public void SetSelectionKeys(string layername, SelectedToolManager selectMng)
        {
            // Returns at once without an MCD or when nothing is selected. Only layers whose name
            // equals layername exactly are scanned, and each image text there re-keys the selected
            // tool using the text's ID and its image file name without extension.
            if (mcd == null || selectMng == null || selectMng.Count == 0)
                return;
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                if (lay != null && lay.name == layername)
                {
                    for (int j = 0; j < lay.texts.Count; j++)
                    {
                        MCtext txt = (MCtext)lay.texts[j];
                        if (txt != null && MCDtools.IsImageText(txt.str))
                        {
                            selectMng.ResetSelectedToolID(txt.ID, txt.GetCleanImageFileNameNoExtension());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches the image texts of every layer and returns the ID of the first one whose image
        /// file name, without extension, equals imagekey ignoring case; returns 0 when none matches
        /// or there is no MCD.
        /// </summary>
        public long GetImageSelectionID(string imagekey, bool consoleOnly)
        {
            if (mcd == null)
                return 0;
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                for (int j = 0; j < lay.texts.Count; j++)
                {
                    MCtext txt = (MCtext)lay.texts[j];
                    if (txt != null && MCDtools.IsImageText(txt.str))
                    {
                        string name = txt.GetCleanImageFileNameNoExtension();
                        if (String.Compare(imagekey, name, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return txt.ID;
                        }
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// For each MC layer, finds the list entry whose Key equals the layer's ParentID and adds
        /// the layer's line, arc, text and point counts to it, so MC layers sharing a parent
        /// accumulate into one entry. LastPoint is seeded from the entry's current value and so
        /// keeps the highest point number across those layers. MC layers with no matching entry are
        /// left out. Returns the highest point number over all matched layers, or 0.
        /// </summary>
        public uint GetStatistics(string func, List<ListEntityBase> layerList)
        {
            uint mostPoints = 0;
            uint lastPoint = 0;
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                ListLayer theLay = null;
                lastPoint = 0;
                for (int i = 0; i < layerList.Count; i++)
                {
                    if (layerList[i].Key == lay.ParentID)
                    {
                        theLay = (ListLayer)layerList[i];
                        lastPoint = theLay.LastPoint;
                        break;
                    }
                }
                if (theLay != null)
                {
                    foreach (MCline l in lay.lines)
                        theLay.Lines++;
                    foreach (MCarc a in lay.arcs)
                        theLay.Arcs++;
                    foreach (MCtext t in lay.texts)
                        theLay.Texts++;
                    foreach (MCpoint p in lay.points)
                    {
                        theLay.Points++;
                        if (mostPoints < p.ptno)
                            mostPoints = p.ptno;
                        if (lastPoint < p.ptno)
                            lastPoint = p.ptno;
                    }
                    theLay.LastPoint = lastPoint;
                }
            }
            return mostPoints;
        }
        //=============== layer methods =========================
        public MClayer GetLayer(long id)
        {
            // The key is checked first, so a missing ID gives null.
            if (mcd.MClayerlist.ContainsKey(id))
                return mcd.MClayerlist[id];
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

        /// <summary>
        /// Each name is trimmed, upper-cased and mapped through a reverse layer-name DXFConverter
        /// with its default turned off. A name containing a space, hyphen or underscore is split on
        /// them, and each non-empty part is mapped alone and joined with hyphens: "road edge_1"
        /// becomes GetName("ROAD")-GetName("EDGE")-GetName("1"). The names are then cut to len by
        /// TruncateLayerNames.
        /// </summary>
        public void ConvertLayerNames(int len)
        {
            DXFConverter converter = new DXFConverter(dac, DXFConverter.ConverterType.LayerNameReverse);
            converter.UseDefault = false;

            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                string theName = lay.name.Trim().ToUpper();
                bool hadspaces=false;
                // Only checks whether any separator occurs; the loop stops at the first one found.
                foreach (char c in theName)
                {
                    switch (c)
                    {
                        case ' ':
                        case '-':
                        case '_':
                            hadspaces = true;
                            break;
                        default:
                            break;
                    }
                    if (hadspaces)
                        break;
                }
                if (hadspaces)
                {
                    StringBuilder nameStr = new StringBuilder();
                    // Consecutive separators give empty parts, which are skipped so no doubled
                    // hyphen appears.
                    string[] names = theName.Split(new char[] { ' ', '-', '_'});
                    foreach (string name in names)
                    {
                        if (!string.IsNullOrEmpty(name))
                        {
                            string str = converter.GetName(name);
                            if (nameStr.Length > 0)
                                nameStr.Append('-');
                            nameStr.Append(str);
                        }
                    }
                    lay.name = nameStr.ToString();
                }
                else
                    lay.name = converter.GetName(theName);
            }
            // The converter is disposed before truncation, which doesn't use it.
            converter.Dispose();
            TruncateLayerNames(len);
        }

        /// <summary>
        /// A name whose trimmed length exceeds len loses all spaces, is upper-cased and is cut to
        /// len. Every name is then made unique: a repeat gets suffix 1 to 99, the first free one
        /// winning, and when name plus suffix would reach len the name is first cut to len minus
        /// suffix length minus one. Example with len 8: a second "DRAINAGE" becomes "DRAINA1" and a
        /// second "ROAD" becomes "ROAD1". If all 99 suffixes are taken, the name stays a repeat.
        /// </summary>
        public void TruncateLayerNames(int len)
        {
            SortedList list = new SortedList();
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                if (lay.name.Trim().Length > len)
                {
                    StringBuilder nameStr = new StringBuilder();
                    string name = lay.name;
                    foreach (char c in name)
                    {
                        if (c != ' ')
                            nameStr.Append(c);
                    }
                    if (nameStr.Length > len)
                        lay.name = nameStr.ToString().ToUpper().Substring(0, len);
                    else
                        lay.name = nameStr.ToString().ToUpper();
                }
                if (!list.ContainsKey(lay.name))
                    list.Add(lay.name, true);
                else
                {
                    for (int i = 1; i < 100; i++)
                    {
                        string name1 = lay.name;
                        string num = i.ToString();
                        // The cut leaves the result one shorter than len; Substring stays in range
                        // because this branch needs the name to be at least len minus the suffix
                        // length.
                        if (name1.Length + num.Length >= len)
                            name1 = name1.ToUpper().Substring(0, len - num.Length - 1) + num;
                        else
                            name1 = name1.ToUpper() + num;
                        if (!list.ContainsKey(name1))
                        {
                            list.Add(name1, true);
                            lay.name = name1;
                            break;
                        }
                    }
                }
            }
        }

        public MCD GetMcd()
        {
            return mcd;
        }
        //================== create an id for a new entity to be saved in the mcd ==========================

        public long GetLastEntityID()
        {
            string func = "";
            bool duplicates = false;
            uint lastPoint = 0;
            int count = 0;
            return GetLastEntityID(func, ref duplicates, ref lastPoint, ref count);
        }

        /// <summary>
        /// Collects the IDs of every line, arc, non-deleted text and point in all layers, sorts
        /// them and walks the sorted list: the last value is the highest ID, and equal neighbours
        /// mark duplicates. Example: IDs 1005, 1002, 1005 sort to 1002, 1005, 1005, giving 1005
        /// with duplicates true. count is the number of IDs gathered and lastPoint the highest
        /// point number. Without an MCD or any entity, 1001 is returned.
        /// </summary>
        public long GetLastEntityID(string func, ref bool duplicates, ref uint lastPoint, ref int count)
        {
            long lastid = -1; // unknown - final value = last id
            lastPoint = 0;
            duplicates = false;
            count = 0;
            if (mcd != null)
            {
                ArrayList list = new ArrayList(1024);
                foreach (MClayer lay in mcd.MClayerlist.Values)
                {
                    foreach (MCline l in lay.lines)
                        list.Add(l.ID);
                    foreach (MCarc a in lay.arcs)
                        list.Add(a.ID);
                    foreach (MCtext t in lay.texts)
                    {
                        if (!t.deleted)
                            list.Add(t.ID);
                    }
                    foreach (MCpoint p in lay.points)
                    {
                        list.Add(p.ID);
                        if (lastPoint < p.ptno)
                            lastPoint = p.ptno;
                    }
                }
                count = list.Count;
                if (list.Count > 0)
                {
                    list.Sort();
                    int dupCount = 0;
                    foreach (long id in list)
                    {
                        if (id == lastid)
                            dupCount++; // only for job corruption;
                        lastid = id;
                    }
                    if (dupCount > 0)
                    {
                        duplicates = true;
                    }
                }
            }
            if (lastid != -1)
                return lastid;
            return 1001; //arbitary starting value
        }

        public long GetLastLayerID()
        {
            bool duplicates = false;
            return GetLastLayerID(ref duplicates);
        }

        /// <summary>
        /// Runs the same sorted walk over layer IDs. The duplicates flag is reset only when an MCD
        /// is held, and 1001 is returned when there are no layers.
        /// </summary>
        public long GetLastLayerID(ref bool duplicates)
        {
            long lastid = -1; // unknown - final value = last id
            if (mcd != null)
            {
                ArrayList list = new ArrayList(1024);
                duplicates = false;
                foreach (MClayer lay in mcd.MClayerlist.Values)
                {
                    list.Add(lay.ID);
                }
                if (list.Count > 0)
                {
                    list.Sort();
                    int dupCount = 0;
                    foreach (long id in list)
                    {
                        if (id == lastid)
                            dupCount++; // only for job corruption;
                        lastid = id;
                    }
                    if (dupCount > 0)
                    {
                        duplicates = true;
                    }
                }
            }
            if (lastid != -1)
                return lastid;
            return 1001; //arbitary starting value
        }

        //================== job summary ==========================
        public bool GetJobSummary(ref CurrentSettingsJob data)
        {
            MClayer lay = GetJobHeaderLayer();
            if (lay != null)
            {
                MCtext txt = lay.GetText("__JX__");
                if (txt != null)
                {
                    data = CurrentSettingsJob.GetDataFromXML("__JX__", txt.str);
                    if (data != null)
                    {
                        data.ID = txt.ID;
                        data.InJobFile = true;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// The first layer in list order whose name starts with "__JH__" wins, so a longer name
        /// with that prefix also qualifies.
        /// </summary>
        public MClayer GetJobHeaderLayer()
        {
            if (mcd != null)
            {
                foreach (MClayer lay in mcd.MClayerlist.Values)
                {
                    if (!string.IsNullOrEmpty(lay.name) && lay.name.StartsWith("__JH__"))
                    {
                        return lay;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Falls back to a single key of 1 when there is no MCD or no layer, so callers get at
        /// least one key.
        /// </summary>
        public long[] GetLayerKeys()
        {
            if (mcd != null && mcd.MClayerlist.Count > 0)
            {
                long[] keys = new long[mcd.MClayerlist.Count];
                mcd.MClayerlist.Keys.CopyTo(keys, 0);
                return keys;
            }
            return new long[] { 1 };
        }
        //================================================
        public void DeletePoint(uint point)
        {
            mcd.DeletePoint(point);
        }
        //================================================
        public uint SaveMCPoint(uint pnt, MCfilept data)
        {
            return mcd.SaveMCPoint(pnt, data);
        }
        public uint SetNextMCPointNo(uint nextptno)
        {
            return mcd.SetNextAvailablePointNo(nextptno);
        }
        // ============= methods for the getting of file data to save into raw data ==============

        public void UpdatePointExtents(double[] ext, bool expand)
        {
            // Points in rejected layers are passed to the MCD as excluded, the same exclusion
            // SaveMCDFile_Main uses.
            SortedList rejectThesePoints = new SortedList(32);
            GetRejectedPointNos(rejectThesePoints);
            mcd.UpdatePointExtents(ext, expand, rejectThesePoints);
        }

        /// <summary>
        /// Adds to the caller's list without clearing it. A point number is added when any rejected
        /// layer lists it and the point list holds it, even if a layer that is not rejected lists
        /// it too; the ContainsKey guard stops SortedList.Add throwing on a repeat.
        /// </summary>
        public void GetRejectedPointNos(SortedList skipPoints)
        {
            foreach (long key in mcd.MClayerlist.Keys)
            {
                MClayer lay = mcd.MClayerlist[key];
                if (lay.RejectThisLayer)
                {
                    foreach (MCpoint pt in lay.points)
                    {
                        if (!skipPoints.ContainsKey(pt.ptno))
                        {
                            if (mcd.MCpointlist.ContainsKey(pt.ptno))
                                skipPoints.Add(pt.ptno, true);
                        }
                    }
                }
            }
        }

        public void SetScreenDefaults()
        {
            if (mcd == null) return;
            mcd.MChead.SetScreenDefaults(); // set defaults only if mcd not already having valid contents
        }

        //  ==== file Id with CE job file
        public void SetFileID(bool always)
        {
            if (mcd == null)
                return;
            // | is the non-short-circuit OR; with two plain bools it gives the same result as ||.
            if (mcd.fileID < 1000 | always)
            {
                mcd.fileID = (ushort)PgmSet.GetViewSettings.FileID++;
                PgmSet.GetViewSettings.Final();
                mcd.ResetJobLog();
            }
        }
        //================= delete a layer ====================
        public void SetDeleteWaiting(long layerID)
        {
            // Marks the layer with this ID as awaiting deletion; ClearDeleteWaiting drops the flag
            // on every layer.
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                if (layerID == lay.ID)
                    lay.DeleteWaiting = true;
            }
        }

        public void ClearDeleteWaiting()
        {
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                lay.DeleteWaiting = false;
            }
        }

        public void ResetParentLayerNameAndID(LayerManager layerMng)
        {
            // For each display layer whose ID is also an MC layer key, copies the display layer's
            // own name into parentname and its ParentID across, writing only when either of them
            // differs.
            for (int i = 0; i < layerMng.TheLayers.Count; i++)
            {
                Layer layer = layerMng.TheLayers[i];
                if (mcd.MClayerlist.ContainsKey(layer.ID))
                {
                    MClayer mclay = mcd.MClayerlist[layer.ID];
                    string name = layer.LayerName;
                    if (mclay.ParentID != layer.ParentID || mclay.parentname != name)// Note - don't update colour
                    {
                        mclay.parentname = name;
                        mclay.ParentID = layer.ParentID;
                    }
                }
            }
        }
        /// <summary>
        /// Within each system layer the MCD holds, a live text whose string names a display layer
        /// has that layer's ID written into the east coordinate of every MC text with the same
        /// string. The drawn text is given the same ID as its first base value and redrawn. Only
        /// exact DrawText objects are handled, since the GetType test rejects derived types.
        /// </summary>
        public void ResetPointSelectionLayerID(LayerManager layerMng)
        {
            foreach (Layer sysLayer in layerMng.TheSystemLayers)
            {
                string txt = "";
                long mclayid = 0;
                if (mcd.MClayerlist.ContainsKey(sysLayer.ID))
                {
                    MClayer mclay = mcd.MClayerlist[sysLayer.ID];
                    foreach (Entity entity in sysLayer.Items)
                    {
                        if (!entity.Deleted)
                        {
                            if (entity.GetType() == typeof(DrawText))
                            {
                                DrawText textDraw = (DrawText)entity;
                                txt = textDraw.TheText;
                                mclayid = layerMng.TheLayers.GetLayerID(txt);
                                if (mclayid > -1)
                                {
                                    for (int j = 0; j < mclay.texts.Count; j++)
                                    {
                                        MCtext txtp = (MCtext)mclay.texts[j];
                                        if (txtp.str == txt)
                                        {
                                            txtp.e = (double)mclayid;
                                            textDraw.SetBaseData(dac, (double)mclayid, 0.0, 0.0, 90.0);
                                            textDraw.Invalidate(dac);
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }
        //================= sequence change ====================
        public void ResetAllIDs(bool resetlayers)
        {
            // Gives every line, arc, text and point a new ID from mcd.NextId, layer by layer in
            // list order, with deleted texts renumbered too. With resetlayers, the layers are
            // copied out, the list is cleared, and each one is re-added through
            // AddUniqueLayerByName with ID 0. The copy is needed because the list can't be changed
            // while it is being enumerated.
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                foreach (MCline l in lay.lines)
                    l.ID = mcd.NextId();
                foreach (MCarc a in lay.arcs)
                    a.ID = mcd.NextId();
                foreach (MCtext t in lay.texts)
                    t.ID = mcd.NextId();
                foreach (MCpoint p in lay.points)
                    p.ID = mcd.NextId();
            }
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
        //================ point numbering ====================
        public void SetNextPointNo()
        {
            // Sets the next point number to the first one the MCD reports as available.
            mcd.SetNextPointNo(mcd.GetNextAvailablePointNo());
        }

        public void SetNextPointNo(uint next)
        {
            mcd.SetNextPointNo(next);
        }
        // only used for osurv (sets the first default point to start at 2000)
        public void SetNextStartPointNo(uint next)
        {
            mcd.SetNextPointNo(next);
        }

        public void SetNextDefaultPointNo(uint ptno)
        {
            // Passes ptno through SetNextAvailablePointNo and uses its result as the next point
            // number.
            mcd.SetNextPointNo(mcd.SetNextAvailablePointNo(ptno));
        }

        public uint GetNextAvailablePointNo()
        {
            return mcd.GetNextAvailablePointNo();
        }
        public uint GetNextPointNumber()
        {
            return mcd.GetNextPointNo(false);
        }
        public uint GetNextPointNumber(bool inc)
        {
            return mcd.GetNextPointNo(inc);
        }

        //================= utils =============
        public void RemoveDuplicatePoints(bool DgsMode)
        {
            // Merges points that lie within 0.011 of each other, and only in DGS mode; otherwise
            // no pass finds anything, and the loop just visits every point once. duplicates maps
            // each point number to uint.MaxValue while unvisited, 0 once picked, or the number
            // merged into it. Each pass picks the lowest unvisited number and takes the first
            // other point close enough; that point's references move to the picked one, and it is
            // removed. Example: points 3 and 7, 0.005 apart: lines to 7 then use 3, and 7 is
            // removed.
            uint none = uint.MaxValue;
            SortedList<uint, uint> duplicates = new SortedList<uint, uint>();
            foreach (uint ptno in mcd.MCpointlist.Keys)
            {
                duplicates.Add(ptno, none);
            }
            bool foundone = true;
            while (foundone)
            {
                foundone = false;
                uint todelete = none;
                MCfilept currentpt;
                foreach (uint ptno in duplicates.Keys)
                {
                    if (duplicates[ptno] == none)
                    {
                        todelete = ptno;
                        duplicates[ptno] = (uint)0;
                        break;
                    }
                }
                if (todelete == none)
                    break;
                // The validity-filtered lookup is used, so an invalid picked point is never
                // merged.
                currentpt = GetFilePoint(todelete);
                foreach (MCfilept fpt in mcd.MCpointlist.Values)
                {
                    if (fpt.ptno == todelete) continue;
                    if (DgsMode && currentpt != null)
                    {
                        if (currentpt.Distance(fpt) < 0.011) // Pt 0 to Pt 0 Check Dist 0.009+ - Can't use texts and txtln
                        {
                            duplicates[todelete] = fpt.ptno;
                            foundone = true;
                            break;
                        }
                    }
                }
                if (foundone)
                {
                    uint changeto = duplicates[todelete];
                    // The arguments run (changeto, todelete): references to the found point are
                    // rewritten to the picked one, which is kept.
                    UpdatePointNumber(changeto, todelete);
                    mcd.MCpointlist.Remove(changeto);
                    // The merged point also leaves the map, so it is never picked later.
                    if (duplicates.ContainsKey(changeto))
                        duplicates.Remove(changeto);
                }
                else
                {
                    foundone = true; // to allow the check that the list is exhausted 
                }
            }
        }

        /// <summary>
        /// In each layer, removes the first point entry numbered from and rewrites the from and to
        /// ends of lines and arcs that use it, so a line to from now runs to to. Only the first
        /// matching entry per layer is removed.
        /// </summary>
        public void UpdatePointNumber(uint from, uint to)
        {
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                int found = -1;
                int ix = 0;
                foreach (MCpoint p in lay.points)
                {
                    if (p.ptno == from)
                    {
                        found = ix;
                        break;
                    }
                    ix++;
                }
                if (found > -1)
                    lay.points.RemoveAt(found);
                foreach (MCline l in lay.lines)
                {
                    if (l.from == from)
                        l.from = to;
                    if (l.topt == from)
                        l.topt = to;
                }
                foreach (MCarc a in lay.arcs)
                {
                    if (a.from == from)
                        a.from = to;
                    if (a.topt == from)
                        a.topt = to;
                }
            }
        }
        //================= utils =============

        public void RejectLayer(string[] names)
        {
            // Each named layer that exists is marked rejected, set not to annotate and given plot
            // flag 'N'. Rejected layers are left out when this class saves, counts points or
            // computes extents, and unknown names are ignored.
            foreach (string str in names)
            {
                MClayer lay = GetLayer(str);
                if (lay != null)
                {
                    lay.RejectThisLayer = true;
                    lay.annotate = false;
                    lay.plot = 'N';
                }
            }
        }
        //=================  summary details ==========================
        // Duplicated from -> CE File (COutDataFile)
        // Writes summary map information - the intent being to record drawing scale
        // and text height for both metric and imperial.
        // Writes to an EXISTING ID in the mcd
        // see also ->   UpdateSummary (CurrentSettings)
        public bool SaveJobSummary(CurrentSettingsJob data)
        {
            return SaveJobSummary(data, true);
        }
        /// <summary>
        /// Needs the "__JH__" header layer and returns false without it. A missing "__JX__" text is
        /// created with a fresh ID only when create is true. The XML is written and the layer set
        /// as a system layer, either inside the undo command already running or inside a new
        /// "Job.Summary" transaction that is committed at once.
        /// </summary>
        public bool SaveJobSummary(CurrentSettingsJob data, bool create)
        {
            MClayer lay = GetJobHeaderLayer();
            if (lay == null)
                return false;
            MCtext txt = lay.GetText("__JX__");
            if (txt == null)
            {
                if (create)
                {
                    txt = new MCtext();
                    txt.ID = mcd.NextId();
                    lay.texts.Add(txt);
                }
                else
                    return false;
            }
            // only used for repair at the moment
            if (UndoRedoManager.IsCommandActive)
            {
                txt.str = data.GetFileXMLData("__JX__");
                lay.SetToSystemLayer();
            }
            else
            {
                using (CommandTransaction tmpCommand = UndoRedoManager.Start("Job.Summary"))
                {
                    txt.str = data.GetFileXMLData("__JX__");
                    lay.SetToSystemLayer();
                    UndoRedoManager.Commit();
                }
            }
            return true;
        }


        public bool CheckExtents()
        {
            // Returns false only when the header has neither a valid width nor a valid height. In
            // that case, no points resets the screen and job defaults, one point centres the
            // screen on it, and two or more points leave the header as it is.
            bool valid = true;
            if (mcd.MChead.IsValidWidth() == false && mcd.MChead.IsValidHeight() == false)  // valid but not drawing
            {
                valid = false;
                if (GetPointCount() == 0)
                {
                    mcd.MChead.SetScreenAndJobDefaults();
                }
                else if (GetPointCount() == 1)
                {
                    MCfilept fpt = GetFirstPoint();
                    if (fpt != null)
                        mcd.MChead.CentreScreen(fpt.GetPointW());
                    else
                        mcd.MChead.SetScreenAndJobDefaults();
                }
            }
            return valid;
        }

        public void UnlinkTextEntity(DrawText hittext)
        {
            // Acts only on XML texts that parse as key annotations: the link flag is cleared, the
            // XML is stored back into the drawn text, and the change is pushed to its MC text.
            if (hittext.IsXML)
            {
                TextXML test = TextXML.GetTextXML(hittext.TheText);
                if (test != null && test.IsKeyAnnotation())
                {
                    test.SetLinked(false);
                    hittext.TheText = test.GetStoredXMLData();
                    UpdateText(hittext);
                }
            }
        }

        public void UpdateText(Entity obj)
        {
            UpdateText(obj, false);
        }
        /// <summary>
        /// Finds the MC text with the entity's ID in the entity's MC layer. If the entity is
        /// deleted, the MC text is removed; otherwise the drawn text's properties are copied over
        /// it, so obj must then be a DrawText or derived type. retainPosition restores the stored
        /// east and north after the copy. A missing layer or text changes nothing.
        /// </summary>
        public void UpdateText(Entity obj, bool retainPosition)
        {
            MClayer layer = mcd.GetMCLayer(obj.LayerID);
            if (layer != null)
            {
                for (int i = 0; i < layer.texts.Count; i++)
                {
                    MCtext txt = layer.texts[i];
                    if (txt.ID == obj.ID)
                    {
                        if (obj.Deleted)
                        {
                            layer.texts.RemoveAt(i);
                        }
                        else
                        {
                            DrawText text = (DrawText)obj; //update properties
                            if (retainPosition)
                            {
                                double e = txt.e;
                                double n = txt.n;
                                text.CopyTo(txt);
                                txt.e = e;
                                txt.n = n;
                            }
                            else
                                text.CopyTo(txt);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// After a move, copies only the insertion point and text type into the matching MC text;
        /// other properties stay. obj must be a DrawTextBase.
        /// </summary>
        public void UpdateMoveText(Entity obj)
        {
            MClayer layer = mcd.GetMCLayer(obj.LayerID);
            if (layer != null)
            {
                for (int i = 0; i < layer.texts.Count; i++)
                {
                    MCtext txt = layer.texts[i];
                    if (txt.ID == obj.ID)
                    {
                        DrawTextBase textBase = (DrawTextBase)obj;
                        PointW pt = new PointW(textBase.InsertEast, textBase.InsertNorth);
                        txt.e = pt.e;
                        txt.n = pt.n;
                        txt.texttype = (ushort)textBase.TextType;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The entity's point 0 becomes the line's from end and point 1 its to end.
        /// </summary>
        public void UpdateLinePoints(Entity obj)
        {
            MClayer layer = mcd.GetMCLayer(obj.LayerID);
            if (layer != null)
            {
                for (int i = 0; i < layer.lines.Count; i++)
                {
                    MCline line = layer.lines[i];
                    if (line.ID == obj.ID)
                    {
                        line.from = obj.GetPointNo(0);
                        line.topt = obj.GetPointNo(1);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The entity's point order is from, centre, to, so index 2 goes to topt and index 1 to
        /// centre.
        /// </summary>
        public void UpdateArcPoints(Entity obj)
        {
            MClayer layer = mcd.GetMCLayer(obj.LayerID);
            if (layer != null)
            {
                for (int i = 0; i < layer.arcs.Count; i++)
                {
                    MCarc arc = layer.arcs[i];
                    if (arc.ID == obj.ID)
                    {
                        arc.from = obj.GetPointNo(0);
                        arc.topt = obj.GetPointNo(2);
                        arc.centre = obj.GetPointNo(1);
                        break;
                    }
                }
            }
        }
        //=================================================
        //      SPECIAL, ALSO REFER -> MoveTextEntity
        //=================================================
        public void UpdateMoveImageText(Entity obj)
        {
            MClayer layer = mcd.GetMCLayer(obj.LayerID);
            DrawImage img;
            if (layer != null && obj is DrawImage)
            {
                img = (DrawImage)obj;
                for (int i = 0; i < layer.texts.Count; i++)
                {
                    MCtext txt = layer.texts[i];
                    if (txt.ID == img.ID)
                    {
                        txt.e = img.InsertEast;
                        txt.n = img.InsertNorth;
                        txt.rot = (double)img.Rotation;
                        txt.ht = img.GetHeight();
                        txt.justify = img.GetWidthString();
                        txt.texttype = (ushort)img.TextType;
                        txt.str = img.TheText;  //scale & width
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Marks linked child texts deleted only while an undo command is active; outside a command
        /// it does nothing.
        /// </summary>
        public void RemoveLinkedChildren(MClayer lay)
        {
            if (UndoRedoManager.IsCommandActive)
            {
                foreach (MCtext txt in lay.texts)
                {
                    if (txt.IsLinkedChild)
                        txt.deleted = true;
                }
            }
        }

        /// <summary>
        /// Runs the system-layer audit, which also produces the returned log, and then the
        /// normal-layer audit. The next-ID counters are then set one past the highest layer and
        /// entity IDs, so a top entity ID of 2040 makes the next one 2041. If either scan found
        /// repeated IDs, every entity is renumbered, and the layers too when layer IDs repeated.
        /// </summary>
        public string AuditJobWorker(bool isTouchMeltaDexDGS)
        {
            string func = "";
            bool duplicates = false;
            uint lastPoint = 0;
            bool layerduplicate = false;
            int count = 0;
            string auditLog = AuditSystemLayers();
            AuditNormalLayers(isTouchMeltaDexDGS);
            long maxid, maxlayerid;
            maxlayerid = this.GetLastLayerID(ref layerduplicate);
            maxid = this.GetLastEntityID(func, ref duplicates, ref lastPoint, ref count);
            // Done before ResetAllIDs, so its renumbering draws IDs from above the current
            // maximum.
            ResetIDs(maxid + 1, maxlayerid + 1);
            if (layerduplicate || duplicates)
                ResetAllIDs(layerduplicate);
            return auditLog;
        }

        /// <summary>
        /// Makes three passes over the layers. The first sets "__JH__" to system and off, removes
        /// repeated strings in internal and range layers, and records the names of ordinary layers.
        /// The second removes range layers whose texts mostly name layers that don't exist, and the
        /// third removes range layers with too many line ends on missing points. Removals are
        /// collected and done after each pass, since the layer list can't change while it is being
        /// enumerated.
        /// </summary>
        public string AuditSystemLayers()
        {
            StringBuilder sb = new StringBuilder();
            SortedList<string, bool> layers = new SortedList<string, bool>();
            List<MCtext> Linked;
            if (mcd != null && mcd.MClayerlist != null && mcd.MClayerlist.Count > 0)
            {
                foreach (MClayer lay in mcd.MClayerlist.Values)
                {

                    if (lay.name == "__JH__")
                    {
                        lay.system = true;
                        lay.on = 'n';   // Note this doesn't make this a job summary after a save job.
                    }
                    if (MC_Constants.IsInternalLayer(lay.name))
                    {
                        // Texts in an internal layer are grouped: a linked parent starts a group,
                        // linked children join it, and a plain text closes any open group. Each
                        // closed group is checked as one joined string by ProcessAuditText, and a
                        // plain text is dropped if its string already occurred in this layer,
                        // including as a group's string.
                        bool isLinked = false;
                        SortedList<string, bool> attrlayers = new SortedList<string, bool>();
                        Linked = new List<MCtext>();
                        {
                            foreach (MCtext txt in lay.texts)
                            {
                                if (!txt.deleted)
                                {
                                    if (txt.IsLinkedParent)
                                    {
                                        // The previous group is flushed before the new parent
                                        // starts its own.
                                        sb.Append(ProcessAuditText(Linked, attrlayers));
                                        isLinked = true;
                                        Linked.Add(txt);
                                    }
                                    else if (txt.IsLinkedChild)
                                    {
                                        isLinked = true;
                                        Linked.Add(txt);
                                    }
                                    else
                                        isLinked = false;
                                    if (!isLinked)
                                    {
                                        sb.Append(ProcessAuditText(Linked, attrlayers));
                                        if (!attrlayers.ContainsKey(txt.str))
                                            attrlayers.Add(txt.str, true);
                                        else
                                        {
                                            txt.deleted = true;
                                            sb.Append("Del Dup Str lyr Attr, ");
                                        }
                                    }
                                }
                            }
                            // Checks a group still open at the end of the layer's texts.
                            sb.Append(ProcessAuditText(Linked, attrlayers));
                        }
                    }

                    else if (MC_Constants.IsRangeLayer(lay.name))
                    {
                        // Range layers drop texts that repeat a string already seen in that layer.
                        SortedList<string, bool> attrlayers = new SortedList<string, bool>();
                        foreach (MCtext txt in lay.texts)
                        {
                            if (!txt.deleted)
                            {
                                if (!attrlayers.ContainsKey(txt.str))
                                    attrlayers.Add(txt.str, true);
                                else
                                {
                                    txt.deleted = true;
                                    sb.Append("Del Dup Rnge lyr, ");
                                }
                            }
                        }
                    }
                    else
                    {
                        // Only ordinary named layers enter this set, which the next pass checks
                        // range texts against.
                        if (!string.IsNullOrEmpty(lay.name))
                        {
                            if (!layers.ContainsKey(lay.name))
                                layers.Add(lay.name, true);
                        }
                    }
                }
            }
            // Check Drawing range is valid layer
            bool load = true;
            SortedList<long, string> badrangelayer = new SortedList<long, string>();
            if (mcd != null && mcd.MClayerlist != null && mcd.MClayerlist.Count > 0)
            {
                foreach (MClayer lay in mcd.MClayerlist.Values)
                {
                    if (MC_Constants.IsRangeLayer(lay.name))
                    {
                        // The layer colour decides, through load, whether this range layer is
                        // checked.
                        MC_Constants.GetPointsAndLayers_RangeLayer(lay.colour, ref load);
                        if (load)
                        {
                            int match = 0;
                            int total = 0;
                            foreach (MCtext txt in lay.texts)
                            {
                                if (!txt.deleted && !string.IsNullOrEmpty(txt.str))
                                {
                                    // Two-digit strings such as "07" are not counted; any other
                                    // text is taken as a layer name.
                                    if (txt.str.Length != 2 || !Char.IsDigit(txt.str[0]) || !Char.IsDigit(txt.str[1]))
                                    {
                                        if (!layers.ContainsKey(txt.str))
                                            match++;
                                        total++;
                                    }
                                }
                            }
                            // The layer is removed when more than one name, and more than half of
                            // them by integer division, are missing. Example: 3 missing of 5 gives
                            // 3 > 2 and removes it, 2 of 3 gives 2 > 1 and removes it, and 1 of 1
                            // is kept.
                            if (total > 0 && match > 1 && match > total / 2)
                            {
                                if (!badrangelayer.ContainsKey(lay.ID))
                                    badrangelayer.Add(lay.ID, lay.name);
                            }
                        }
                    }
                }
            }
            if (badrangelayer.Count > 0)
            {
                foreach (long layid in badrangelayer.Keys)
                {
                    uint layerID = (uint)layid;
                    sb.Append("Point Sel Removed: " + badrangelayer[layerID] + " (to many missing layers), ");
                    // Only the MC layer entry is removed; display layers are not touched here.
                    DeleteLayerFromList(layerID);
                }
            }
            // Check Drawing range is valid layer (missing points)
            load = true;
            badrangelayer.Clear();
            if (mcd != null && mcd.MClayerlist != null && mcd.MClayerlist.Count > 0)
            {
                foreach (MClayer lay in mcd.MClayerlist.Values)
                {
                    if (MC_Constants.IsRangeLayer(lay.name))
                    {
                        MC_Constants.GetPointsAndLayers_RangeLayer(lay.colour, ref load);
                        if (load)
                        {
                            int match = 0;
                            int total = 0;
                            foreach (MCline txt in lay.lines)
                            {
                                // A line whose ends share a number counts as a single end, so it
                                // isn't counted twice.
                                if (txt.from == txt.topt)
                                {
                                    if (!mcd.IsMCPoint(txt.from))
                                        match++;
                                    total++;
                                }
                                else
                                {
                                    if (!mcd.IsMCPoint(txt.from))
                                        match++;
                                    total++;
                                    if (!mcd.IsMCPoint(txt.topt))
                                        match++;
                                    total++;
                                }
                            }
                            // The layer is removed when any end is missing and missing ends exceed
                            // a fifth of all ends by integer division. Example: 10 two-point lines
                            // give 20 ends, so 5 missing is above 4 and removes the layer, while 4
                            // keeps it.
                            if (total > 0 && match > 0 && match > total / 5)
                            {
                                if (!badrangelayer.ContainsKey(lay.ID))
                                    badrangelayer.Add(lay.ID, lay.name);
                            }
                        }
                    }
                }
            }
            if (badrangelayer.Count > 0)
            {
                foreach (long layid in badrangelayer.Keys)
                {
                    uint layerID = (uint)layid;
                    sb.Append("Point Sel Removed: " + badrangelayer[layerID] + " (missing points), ");
                    DeleteLayerFromList(layerID);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Joins the strings of a linked text group and checks the result against the strings
        /// already seen in the layer. A first-seen string is recorded, and if it looks like XML but
        /// fails to parse, the whole group is marked deleted; a string seen before also deletes the
        /// group. The group list is cleared in every case, so the caller can start the next group.
        /// Returns log text, which is empty when nothing was deleted.
        /// </summary>
        private string ProcessAuditText(List<MCtext> Linked, SortedList<string, bool> layers)
        {
            if (Linked.Count == 0)
                return "";
            StringBuilder sb = new StringBuilder();
            StringBuilder result = new StringBuilder();
            bool isBad = false;
            foreach (MCtext txt in Linked)
            {
                result.Append(txt.str);
            }
            // A group whose joined string is empty is neither recorded nor deleted.
            if (!string.IsNullOrEmpty(result.ToString()))
            {
                if (!layers.ContainsKey(result.ToString()))
                {
                    layers.Add(result.ToString(), true);
                    if (MC_Constants.IsXML(result.ToString()))
                    {
                        if (TextXML.GetTextXML(result.ToString()) == null)
                        {
                            isBad = true;
                            sb.Append("Del Bad XML str attr, ");
                        }
                    }
                }
                else
                {
                    isBad = true;
                    sb.Append("Del Dup string attr, ");
                }
                if (isBad)
                {
                    foreach (MCtext txt in Linked)
                    {
                        txt.deleted = true;
                    }
                }
            }
            Linked.Clear();
            return sb.ToString();
        }

        /// <summary>
        /// For each layer that isn't a system layer, the colour is remapped to one the console
        /// supports for the given DGS/touch mode and its attributes are checked. Afterwards
        /// repeated symbols are purged and every point's symbol index is recomputed; the purge
        /// comes first so the indexes point at the symbols that remain.
        /// </summary>
        public void AuditNormalLayers(bool isDGSTouch)
        {
            if (mcd != null)
            {
                SortedList layers = new SortedList(64);
                foreach (MClayer lay in mcd.MClayerlist.Values)
                {// If it's a normal layer, with a colour not available in this version of ce
                    if (!lay.system)
                    {
                        if (!layers.ContainsKey(lay.name))
                            layers.Add(lay.name, false);
                        else
                            layers[lay.name] = true; // duplicates
                        int newcol = Utility.GetConsoleLayerColour(isDGSTouch, lay.colour);
                        if (newcol != lay.colour)
                        {
                            lay.colour = newcol;
                        }
                        lay.CheckAllAttributes(); // appears job attribute load only when used
                    }
                }
                mcd.PurgeDuplicateSymbols();
                ResetAllSymbolIds();
            }
        }
        //==========  layer handling ==============
        public void CopyAttributes(long toId, long parentId)
        {
            // Re-parents toId under parentId and copies the parent's name and attributes; nothing
            // happens unless both layers exist.
            MClayer toLay = GetLayer(toId);
            MClayer p = GetLayer(parentId);
            if (toLay != null && p != null)
            {
                toLay.ParentID = parentId;
                toLay.parentname = p.name;
                toLay.CopyAttributes(p);
            }
        }
        public void AddMCLayer(long id, MClayer lay)
        {
            // A layer given no parent becomes its own parent through id, and an empty parent name
            // takes the layer's own name.
            if (lay.ParentID == 0)
                lay.ParentID = id; // parent of design layer is reserved layer 1
            if (String.IsNullOrEmpty(lay.parentname))
                lay.parentname = lay.name;
            mcd.AddUniqueLayerByName(id, lay);
        }
        public void SetCurrentLayer(string layer)
        {
            if (!String.IsNullOrEmpty(layer))
                mcd.currentlayer = layer;
        }

        public bool CreateDefaultLayerIfNotFound(LayerManager layerMng)
        {
            // Creates a visible design layer "BASE" with colour 15, no breakline and annotation on
            // when none exists, and returns true; otherwise returns whether the existing BASE
            // layer is on.
            MClayer lay = GetLayer("BASE");
            if (lay == null)
            {
                CreateNewLayerMCDAndDisplayList(layerMng, LayerTypes.LayerDesign, "BASE",
                    false, false, 15, true);
                return true;
            }
            return lay.IsOn;
        }

        public long CreateNewLayerMCDAndDisplayList(LayerManager LayerMng, LayerTypes type,
            string name, bool pointsAndLayers, bool breakline, int colour, bool annotation)
        {
            return CreateNewLayerMCDAndDisplayList(LayerMng, type, name, pointsAndLayers, breakline,
                colour, annotation, true);
        }

        /// <summary>
        /// Creates the MC layer and the display layer together so they share one ID. A system layer
        /// goes into the system layers and is coloured by pointsAndLayers, ignoring breakline and
        /// colour; any other type goes into the normal layers and takes breakline, colour and
        /// annotation. The MC layer then takes the display layer's ID, parent, name and colour
        /// before AddMCLayer files it by that ID. Returns the shared ID.
        /// </summary>
        public long CreateNewLayerMCDAndDisplayList(LayerManager LayerMng, LayerTypes type,
            string name, bool pointsAndLayers, bool breakline, int colour, bool annotation, bool visible)
        {
            MClayer mclay = MClayer.CreateMClayer((mcd.IsUndoRedo), type,
                 0, true);
            // Set from the argument first; for layers that aren't system layers it is overwritten
            // from the display layer below.
            mclay.annotate = annotation;
            Layer lay = null;
            if (type == LayerTypes.LayerSystem)
            {
                lay = LayerMng.TheSystemLayers.CreateNewLayer(name, false, typeof(LayerTypeSystem));
                ((LayerTypeSystem)lay).SetColourToPointsAnd(pointsAndLayers);
            }
            else
            {
                lay = LayerMng.TheLayers.CreateNewLayer(name, false, null);
                lay.MCBreakline = breakline;
                lay.MCColour = colour;
                lay.Annotate = annotation;
                mclay.breakline = breakline ? 'Y' : 'N';
                mclay.lwidth = lay.MCLinewidth;
                mclay.annotate = lay.Annotate;
            }
            mclay.ID = lay.ID;
            mclay.ParentID = lay.ParentID;
            mclay.SetNameAndDefaults(lay.LayerName);
            mclay.colour = lay.MCColour;
            AddMCLayer(mclay.ID, mclay);
            // Pen thickness follows the draw area's paper scale and DGS mode.
            lay.SetPenThickness(this.dac.DcmMng.PaperScale, true, this.dac.IsDgs);
            // A hidden layer is stored switched off as 'n'.
            if (!visible)
                mclay.on = 'n';
            return mclay.ID;
        }

        public void DeleteLayer(long id, SortedList annoEntityIDs)
        {
            // Collects the IDs of the layer's entities into annoEntityIDs, when given, before the
            // layer is cleared, so linked annotations can be found afterwards; the layer then
            // leaves the list. A missing layer only skips the collecting and clearing.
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
            MClayer mclay = mcd.GetMCLayer(id);
            if (mclay != null)
                mclay.on = show ? 'y' : 'n';
        }

        public void ResetInternalLayers(LayerManager LayerMng)
        {
            // Each internal display layer that fails IsValidInternalLayer is flagged deleted, and
            // its MC layer is removed.
            for (int layerCount = 0; layerCount < LayerMng.TheLayers.Count; layerCount++)
            {
                if (LayerMng.TheLayers[layerCount].LayerInternal)
                {
                    if (LayerMng.TheLayers[layerCount].IsValidInternalLayer() == false)
                    {
                        LayerMng.TheLayers[layerCount].Deleted = true;
                        DeleteLayer(LayerMng.TheLayers[layerCount].ID, null);
                    }
                }
            }
        }
        public void DeleteEmptyPolylineLayers(LayerManager LayerMng)
        {
            // Runs inside an "AuditObjects" undo transaction, which is closed with whether any
            // layer was flagged.
            using (CommandTransaction tmpCommand = UndoRedoManager.Start("AuditObjects"))
            {
                UndoRedoManager.Close(DeleteLayers(LayerMng, true) > 0);
            }
        }

        public int DeleteLayers(LayerManager LayerMng, bool emptyInternalLayers)
        {
            // First pass: with emptyInternalLayers set, invalid internal layers are flagged, and
            // every flagged layer still in the MCD flags the internal layers whose parent it is.
            // Second pass: each flagged layer still in the MCD is deleted and its entity IDs
            // gathered, and annotations linked to them are removed last. Returns how many flags
            // this call set; layers flagged beforehand are not counted.
            int deleted = 0;
            if (LayerMng.TheLayers == null)
                return 0;
            for (int i = 0; i < LayerMng.TheLayers.Count; i++)
            {
                Layer lay = LayerMng.TheLayers[i];
                if (emptyInternalLayers && lay.LayerInternal)
                {
                    if (lay.IsValidInternalLayer() == false)
                    {
                        lay.Deleted = true;
                        deleted++;
                    }
                }
                if (lay.Deleted && mcd.MClayerlist.ContainsKey(lay.ID))
                {
                    for (int j = 0; j < LayerMng.TheLayers.Count; j++)
                    {
                        if (LayerMng.TheLayers[j].ID != lay.ID)
                        {
                            if (LayerMng.TheLayers[j].LayerInternal)
                            {
                                if (LayerMng.TheLayers[j].ParentID == lay.ID)
                                {
                                    LayerMng.TheLayers[j].Deleted = true;
                                    deleted++;
                                }
                            }
                        }
                    }
                }
            }
            // Kept as a separate pass so children flagged late in the first pass, at any index,
            // are still deleted.
            SortedList annoEntityIDs = new SortedList();
            for (int i = 0; i < LayerMng.TheLayers.Count; i++)
            {
                Layer lay = LayerMng.TheLayers[i];
                if (lay.Deleted && mcd.MClayerlist.ContainsKey(lay.ID))
                {
                    this.DeleteLayer(lay.ID, annoEntityIDs);
                }
            }
            if (annoEntityIDs.Keys.Count > 0)
            {
                this.DeleteLinkedAnnotations(LayerMng, annoEntityIDs);
            }
            return deleted;
        }
        public bool CanDeleteLayer(LayerManager LayerMng, long layerID)
        {
            // The layer manager supplies the point numbers shown on the layer, and the MCD decides
            // from them whether the layer can go.
            SortedList pointNos = new SortedList(128);
            LayerMng.GetPointNosInLayer(layerID, pointNos);
            return this.mcd.CanDeleteLayer(layerID, pointNos);
        }
        public void CanDeletePoints(LayerManager LayerMng,
            SortedList<uint, bool> points, bool dgs)
        {
            // The MCD first processes the list given dgs; each point left with true that the layer
            // manager also lets go has its drawn entity flagged deleted. No MC data is removed
            // here.
            this.mcd.CanDeletePoints(points, dgs);
            foreach (uint point in points.Keys)
            {
                if (points[point] == true &&
                    LayerMng.CanPointDelete(point))
                {
                    Entity currentPoint = LayerMng.FindEntity(point);
                    if (currentPoint != null)
                        currentPoint.Deleted = true;
                }
            }
        }
        //================= copy from VB layer setting dialog to c# ===============
        public void CopyLayersVisible(LayerManager LayerMng)
        {
            // For each live display layer, the MC layer's file points are made visible when the MC
            // layer is on; the first active layer is also switched on, so its points show.
            // Internal layers then follow their parents' visibility through CopyLayersInternal,
            // without renaming.
            string first = "";
            if (LayerMng.TheLayers != null)
                for (int count = 0; count < LayerMng.TheLayers.Count; count++)
                {
                    Layer lay = LayerMng.TheLayers[count];
                    bool actSave = false;
                    if (!lay.Deleted)
                    {
                        if (lay.Active && string.IsNullOrEmpty(first))
                        {
                            first = lay.LayerName;
                            actSave = true;
                        }
                        MClayer mclay = mcd.GetMCLayer(lay.ID);
                        if (mclay != null)
                        {
                            if (actSave)
                                mclay.on = 'y';
                            //PointPairs used to be not saved that's why this loop is here to
                            //set the visible attribute to the MCfilept loaded from mcd to
                            //prevent a list out of bound error if you do Edit|Copy O all cut
                            //and paste copied bits of the job into a new job
                            for (int i = 0; i < mclay.points.Count; i++)
                            {
                                MCpoint pt = mclay.points[i];
                                MCfilept fpt = mcd.GetFilePoint(pt.ptno);
                                if (fpt != null)
                                    fpt.visible = CurrentSettings.BooleanValue(mclay.on) | actSave;
                            }
                        }
                    }
                }
            CopyLayersInternal(LayerMng, false);
        }

        public void SetAllLayerAttributes(LayerManager LayerMng)
        {
            // Copies each display layer's attributes into the MCD. Every active layer returns its
            // name, so first ends as the last active layer in list order, or empty if there is
            // none, and that becomes the current layer.
            string first = "";
            if (LayerMng.TheLayers != null)
                for (int count = 0; count < LayerMng.TheLayers.Count; count++)
                {
                    string activeLayer = SetLayerAttributes(LayerMng.TheLayers[count]);
                    if (!string.IsNullOrEmpty(activeLayer))
                        first = activeLayer;
                }
            LayerMng.SetCurrentLayer(first);
        }
        public string GetCurrentLayer()
        {
            // Falls back to "BASE" when the MCD has no current layer name.
            string first = "BASE";
            if (!string.IsNullOrEmpty(mcd.currentlayer))
                return mcd.currentlayer;
            return first;
        }
        public void SetAnnotationLayer(long id)
        {
            // Clears the rejected flag, so the layer is saved and counted again.
            MClayer mclay = this.mcd.GetMCLayer(id);
            if (mclay != null)
                mclay.RejectThisLayer = false;
        }
        public string SetLayerAttributes(Layer lay)
        {
            // Copies the display layer's attributes into its MC layer, creating and adding one
            // with the same ID when it is missing. A deleted layer returns null and changes
            // nothing. An active layer returns its name and its points become visible even if the
            // MC layer is off; otherwise visibility follows the MC layer's on flag.
            string firstlayer = null;
            bool layactive = false;
            if (!lay.Deleted)
            {
                MClayer mclay = mcd.GetMCLayer(lay.ID);
                if (mclay != null)
                {
                    lay.CopyAttributesTo(mclay);
                }
                else
                {
                    mclay = MClayer.CreateMClayer(GetMcd().IsUndoRedo, true);
                    mclay.ID = lay.ID;
                    lay.CopyAttributesTo(mclay);
                    mcd.AddUniqueLayerByName(mclay.ID, mclay);
                }
                if (lay.Active && string.IsNullOrEmpty(firstlayer))
                {
                    firstlayer = lay.LayerName;
                    layactive = true;
                }
                //PointPairs used to be not saved that's why this loop is here to
                //set the visible attribute to the MCfilept loaded from mcd to
                //prevent a list out of bound error if you do Edit|Copy O all cut
                //and paste copied bits of the job into a new job
                for (int i = 0; i < mclay.points.Count; i++)
                {
                    MCpoint pt = mclay.points[i];
                    MCfilept fpt = mcd.GetFilePoint(pt.ptno);
                    if (fpt != null)
                        fpt.visible = CurrentSettings.BooleanValue(mclay.on) | layactive;
                }
            }
            return firstlayer;
        }

        public void CopyEntities(MCD datain)
        {
            // datain must be an MCD_Data, or the cast throws.
            mcd.CopyEntities((MCD_Data)datain);
        }
        //================= copy from VB layer setting dialog to c# ===============

        /// Copy from the drawing to the gid file
        public void CopyLayersInternal(LayerManager LayerMng)
        {
            CopyLayersInternal(LayerMng, true);
        }
        public void CopyLayersInternal(LayerManager LayerMng, bool update)
        {
            // For each live internal display layer whose MC layer, parent MC layer and parent
            // display layer all exist, visibility is copied from the parent display layer to the
            // MC layer, the display layer and its items. With update set, a parent rename is also
            // carried over: the new parent name and attributes are taken, the polyline parent name
            // attribute is reset, and drawn "__PL__" texts are rewritten.
            if (LayerMng.TheLayers != null)
                for (int j = 0; j < LayerMng.TheLayers.Count; j++)
                {
                    Layer lay = LayerMng.TheLayers[j];
                    if (!lay.Deleted && lay.LayerInternal)
                    {
                        MClayer mclay = mcd.GetMCLayer(lay.ID);
                        MClayer mcParentlaySource = mcd.GetMCLayer(lay.ParentID);
                        Layer parentlay = LayerMng.GetLayerByID(lay.ParentID);
                        if (mclay != null && mcParentlaySource != null && parentlay != null)
                        {
                            // A parentname that differs from the parent MC layer's name is read as
                            // a parent rename.
                            if (update && mclay.parentname != mcParentlaySource.name) // name change
                            {
                                MC_Constants.LayerAttributeEnum oldsave = (MC_Constants.LayerAttributeEnum)mclay.attribute;
                                mclay.parentname = mcParentlaySource.name;
                                mclay.CopyAttributes(mcParentlaySource);
                                MC_Constants.LayerAttributeEnum newsave = (MC_Constants.LayerAttributeEnum)mclay.attribute;
                                // The two annotation-point flags are kept from before the copy, so
                                // the parent's attributes can add them but never clear them.
                                // Example: a layer with AutoCreateAnnoPts set keeps it even when
                                // its parent lacks it.
                                if ((oldsave & MC_Constants.LayerAttributeEnum.AL_AutoCreateAnnoPts) == MC_Constants.LayerAttributeEnum.AL_AutoCreateAnnoPts)
                                    newsave = newsave | MC_Constants.LayerAttributeEnum.AL_AutoCreateAnnoPts;
                                if ((oldsave & MC_Constants.LayerAttributeEnum.DisplayAnnoPtNos) == MC_Constants.LayerAttributeEnum.DisplayAnnoPtNos)
                                    newsave = newsave | MC_Constants.LayerAttributeEnum.DisplayAnnoPtNos;
                                mclay.attribute = (ushort)newsave;
                            }
                            bool isOn = parentlay.IsVisible;
                            mclay.on = isOn ? 'Y' : 'N';    // should be initialized to this by default
                            lay.IsVisible = isOn;

                            if (update)
                                mclay.SetPolylineParentLayerName("__PL__" + mcParentlaySource.name);

                            foreach (Entity obj in lay.Items)
                            {
                                if (!obj.Deleted)
                                {
                                    if (obj.GetType() == typeof(DrawText))
                                    {
                                        DrawText text = (DrawText)obj;
                                        if (update && MC_Constants.IsAttribute("__PL__", text.TheText))
                                        {
                                            text.TheText =
                                                ("__PL__" + mcParentlaySource.name);
                                        }
                                        // Texts marked hidden keep their visibility; other texts
                                        // follow the parent.
                                        if (!text.IsHidden)
                                            text.Visible = isOn;
                                    }
                                    else
                                    {
                                        obj.Visible = isOn;// hides points and lines
                                    }
                                }
                            }
                        }
                    }
                }
        }
        //======================================================
        public bool UpdateLayerSymbol(LayerManager LayerMng, long layerid, int symbolid)
        {
            // Stores the symbol index plus one as the line type in both the MC layer and the
            // display layer, so index 4 becomes 5. Returns true only if both layers exist; the MC
            // layer is still updated when the display layer is missing.
            bool updated = false;
            MClayer mclay = this.GetLayer(layerid);
            if (mclay != null)
            {
                mclay.ltype = symbolid + 1;
                Layer lay = LayerMng.GetLayerByID(layerid);
                if (lay != null)
                {
                    lay.MCLinetype = symbolid + 1;
                    updated = true;
                }
            }
            return updated;
        }
        //======================================
        // used on add point to remove if undone its text/circle (only one parent attribute allowed)
        public void DeletePointIfUnused(LayerManager LayerMng, uint pointNo)
        {
            // Puts the point alone in a set, lets mcd.GetLineArcPoints process it, and deletes the
            // point's entity only if the set still holds exactly one number.
            SortedList pointNos = new SortedList();
            pointNos.Add(pointNo, true);
            mcd.GetLineArcPoints(pointNos, true);
            if (pointNos.Count == 1)
                DeleteEntity(LayerMng, pointNo);
        }

        public void DeleteEntity(LayerManager LayerMng, uint pointNo)
        {
            // A point number with no entity in the layer manager passes null on, and nothing is
            // deleted.
            DeleteEntity(LayerMng, LayerMng.FindEntity(pointNo));
        }

        public void DeleteEntity(LayerManager LayerMng, Entity data)
        {
            DeleteEntity(LayerMng, data, false);
        }
        /// <summary>
        /// Marks the entity deleted, removes its MC records for its exact type, and then disposes
        /// the entries in the list whose Final returns true.
        /// </summary>
        public void DeleteEntity(LayerManager LayerMng, Entity data, bool forceDelete)
        {
            if (data != null)
            {
                SortedList<long, Entity> entList = new SortedList<long, Entity>();
                data.Delete();
                entList.Add(data.ID, data);
                DeleteEntities(LayerMng, entList, forceDelete, data.GetType());
                foreach (long id in entList.Keys)// dispose graphic paths
                {
                    Entity obj = entList[id];
                    if (obj != null && obj.Final())
                    {
                        obj.Dispose(); // this specifically needed for text that has a clip region
                    }
                }
            }
        }
        public void DeleteEntities(LayerManager LayerMng, SortedList<long, Entity> objects, bool forceDelete)
        {
            // typeof(Entity) selects points, lines, arcs and texts alike.
            DeleteEntities(LayerMng, objects, forceDelete, typeof(Entity));
        }
        public void RotateAllPoints(PointD centre, double degrees)
        {
            // A rotation of zero, within the survey bearing tolerance, returns early; otherwise
            // every file point is transformed in place about centre, and lines and arcs follow
            // through their point numbers.
            if (SurveyMaths.issamebearing(degrees, 0.0))
                return;
            MatrixManager man = Platform.GetMatrixManager(centre.X, centre.Y, degrees, true);
            foreach (uint ptno in mcd.MCpointlist.Keys)
            {
                MCfilept pt = mcd.MCpointlist[ptno];
                if (pt != null)
                    pt.Transform(man);
            }
        }
        //==== shift all points
        public void MoveAllPoints(PointD shift)
        {
            MoveAllPoints(shift.X, shift.Y);
        }
        public void MoveAllPoints(double shiftX, double shiftY)
        {
            // A zero shift on both axes returns early; otherwise every file point is offset in
            // place.
            if (SurveyMaths.iszero(shiftX) && SurveyMaths.iszero(shiftY))
                return;
            foreach (uint ptno in mcd.MCpointlist.Keys)
            {
                MCfilept pt = mcd.MCpointlist[ptno];
                if (pt != null)
                    pt.Offset(shiftX, shiftY);
            }
        }

        public void DeletePoints(SortedList pointNumbers)
        {
            // In each layer, removes the point entries whose numbers are keys of pointNumbers and
            // deletes their file points. RemoveAt shifts later entries down, so the scan restarts
            // after every removal and stops when a full pass removes nothing, which leaves pt
            // equal to Count.
            if (pointNumbers.Count == 0) return;
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                bool search = true;
                while (search)
                {
                    int pt = 0;
                    for (pt = 0; pt < lay.points.Count; pt++)
                    {
                        MCpoint point = lay.points[pt];
                        if (pointNumbers.ContainsKey(point.ptno))
                        {
                            lay.points.RemoveAt(pt);
                            mcd.DeletePoint(point.ptno);
                            break;
                        }
                    }
                    if (pt == lay.points.Count)
                        search = false;
                }
            }
        }

        public void DeleteLinesByPointNo(SortedList pointNumbers, bool allLayers)
        {
            // Removes lines with either end in pointNumbers, restarting after each removal as
            // DeletePoints does; internal layers are skipped unless allLayers is set.
            if (pointNumbers.Count == 0) return;
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                if (!allLayers)
                {
                    if (lay.IsInternalLayer)
                        continue;
                }
                bool search = true;
                while (search)
                {
                    int line = 0;
                    for (line = 0; line < lay.lines.Count; line++)
                    {
                        MCline entity = lay.lines[line];
                        if (pointNumbers.ContainsKey(entity.from) ||
                            pointNumbers.ContainsKey(entity.topt))
                        {
                            lay.lines.RemoveAt(line);
                            break;
                        }
                    }
                    if (line == lay.lines.Count)
                        search = false;
                }
            }
        }

        public void DeleteLines(SortedList<long, bool> objects)
        {
            // Removes lines whose ID is a key with value true, while a false value keeps the line;
            // RemoveDuplicateLinesArcs uses this to spare one copy. Internal layers are always
            // skipped.
            if (objects.Count == 0) return;
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                if (lay.IsInternalLayer)
                    continue;
                bool search = true;
                while (search)
                {
                    int line = 0;
                    for (line = 0; line < lay.lines.Count; line++)
                    {
                        MCline entity = lay.lines[line];
                        if (objects.ContainsKey(entity.ID) && objects[entity.ID])
                        {
                            lay.lines.RemoveAt(line);
                            break;
                        }
                    }
                    if (line == lay.lines.Count)
                        search = false;
                }
            }
        }

        public void DeleteArcsByPointNo(SortedList pointNumbers, bool allLayers)
        {
            // Arcs are matched by their from and to ends, as lines are, with the same
            // restart-after-removal scan.
            if (pointNumbers.Count == 0) return;
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                if (!allLayers)
                {
                    if (lay.IsInternalLayer)
                        continue;
                }
                bool search = true;
                while (search)
                {
                    int line = 0;
                    for (line = 0; line < lay.arcs.Count; line++)
                    {
                        MCarc entity = lay.arcs[line];
                        if (pointNumbers.ContainsKey(entity.from) ||
                            pointNumbers.ContainsKey(entity.topt))
                        {
                            lay.arcs.RemoveAt(line);
                            break;
                        }
                    }
                    if (line == lay.arcs.Count)
                        search = false;
                }
            }
        }

        public void DeleteArcs(SortedList<long, bool> objects)
        {
            // Same ID and true-value rule as DeleteLines, applied to arcs.
            if (objects.Count == 0) return;
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                if (lay.IsInternalLayer)
                    continue;
                bool search = true;
                while (search)
                {
                    int line = 0;
                    for (line = 0; line < lay.arcs.Count; line++)
                    {
                        MCarc entity = lay.arcs[line];
                        if (objects.ContainsKey(entity.ID) && objects[entity.ID])
                        {
                            lay.arcs.RemoveAt(line);
                            break;
                        }
                    }
                    if (line == lay.arcs.Count)
                        search = false;
                }
            }
        }

        public void DeleteAllEntitiesByType(LayerManager LayerMng, Type entity)
        {
            // Global delete: every entity of the type in every layer goes, and points are removed
            // without asking the layer manager.
            DeleteEntities(LayerMng, null, true, entity, true);
        }

        public void DeleteEntities(LayerManager LayerMng, SortedList<long, Entity> objects, bool forceDelete, System.Type entity)
        {
            DeleteEntities(LayerMng, objects, forceDelete, entity, false);
        }

        public void DeleteEntities(LayerManager LayerMng, SortedList<long, Entity> objects,
            bool forceDelete, System.Type entityType, bool globalDelete)
        {
            // Points are handled here, and lines, arcs and texts by the MCD, each only when
            // entityType is exactly that drawn type or Entity; a derived type matches none of
            // them. Outside a global delete, an empty or null list returns at once. A listed point
            // is removed when forceDelete is set or the layer manager lets its number go, and its
            // file point is deleted too.
            if (objects == null || objects.Count == 0)
            {
                if (!globalDelete)
                    return;
            }
            foreach (MClayer lay in mcd.MClayerlist.Values)
            {
                {
                    bool search = entityType == typeof(DrawPoint) || entityType == typeof(Entity);
                    while (search)
                    {
                        int pt = 0;
                        for (pt = 0; pt < lay.points.Count; pt++)
                        {
                            MCpoint point = lay.points[pt];
                            // In a global delete objects may be null; it isn't read because delete
                            // is already true.
                            bool delete = globalDelete;
                            if (!delete)
                            {
                                delete = objects.ContainsKey(point.ID) &&
                                    (forceDelete || LayerMng.CanPointDelete(point.ptno));
                            }
                            if (delete)
                            {

                                lay.points.RemoveAt(pt);
                                mcd.DeletePoint(point.ptno);
                                break;
                            }
                        }
                        if (pt == lay.points.Count)
                            search = false;
                    }
                }
                // IDs are copied into a keyed set of true values for the MCD delete calls; the set
                // is empty in a global delete.
                SortedList<long, bool> obs = new SortedList<long, bool>();
                if (objects != null)
                {
                    foreach (long id in objects.Keys)
                        obs.Add(id, true);
                }
                if (entityType == typeof(DrawLine) || entityType == typeof(Entity))
                    mcd.DeleteLines(lay, obs, globalDelete);
                if (entityType == typeof(Draw2PointArc) || entityType == typeof(Entity))
                    mcd.DeleteArcs(lay, obs, globalDelete);
                if (entityType == typeof(DrawText) || entityType == typeof(Entity))
                    mcd.DeleteTexts(lay, obs, globalDelete);
            }
        }

        // should only be called for a default job
        public SortedList RemoveDGSLatheEntitiesAboveZeroLine(LayerManager LayerMng,
            SortedList pointsInUse)
        {
            // Clears drawing above the zero line at north 0. In-use points, other than zero and
            // point-cross codes, above north 0.0005 are marked, and circle centres are unmarked.
            // Marked ends of crossing arcs and lines move onto the crossing and are kept, circles
            // become arcs between their crossings, and arcs spanning the line are split. Marked
            // points, and the lines and arcs using them in all layers, are then deleted and their
            // numbers returned. New points are added to pointsInUse.
            SortedList armpointsToDelete = new SortedList();
            foreach (uint pointNo in pointsInUse.Keys)
            {
                MCfilept pt = GetFilePoint(pointNo);
                if (pt != null && !MC_Constants.IsDGSZeroCode(pt.code)
                    && !MC_Constants.IsDGSPointCrossCode(pt.code))
                {
                    if (pt.north > 0.0005)
                    {
                        armpointsToDelete.Add(pointNo, true);
                    }
                }
            }
            if (armpointsToDelete.Count > -1)
            {
                // Arc centres are unmarked at this stage, even when they lie above the line.
                SortedList<uint, bool> allcircleCentres = this.GetAllCircleCentrePoints();
                foreach (uint pointNo in allcircleCentres.Keys)
                {
                    if (armpointsToDelete.ContainsKey(pointNo))
                        armpointsToDelete.Remove(pointNo);
                }

                ArrayList arcpoints = new ArrayList();
                ArrayList linepoints = new ArrayList();
                mcd.GetArcPoints(arcpoints, false);
                mcd.GetLinePoints(linepoints);
                // First deal with arcs that need trimmed or be split on the zero line
                for (int ptNoCount = 0; ptNoCount < arcpoints.Count; ptNoCount = ptNoCount + 3)
                {
                    if ((ptNoCount + 2) < arcpoints.Count)
                    {
                        MCfilept from = mcd.GetFilePoint((UInt32)arcpoints[ptNoCount]);
                        MCfilept to = mcd.GetFilePoint((UInt32)arcpoints[ptNoCount + 1]);
                        MCfilept cen = mcd.GetFilePoint((UInt32)arcpoints[ptNoCount + 2]);
                        uint newFromNumber = 0;
                        uint newToNumber = 0;

                        if (from != null && to != null && cen != null)
                        {
                            // The radius is the distance from the from point to the centre, and
                            // the whole circle is intersected with a segment along north 0 from
                            // east -1000 to 1000, tolerance 0.005.
                            double radius = from.Distance(cen);
                            PointD[] result = SurveyMaths.arc_line_intersection_points_to_array(new PointD(-1000L, 0L),
                            new PointD(1000L, 0L), cen.GetPointD(), radius, 0.005);
                            if (result != null && result.Length == 2)
                            {
                                int upper, lower;
                                // upper and lower index the two crossings, never the same one.
                                upper = result[1].Y > result[0].Y ? 0 : 1; lower = upper == 0 ? 1 : 0;
                                // Each flag tells whether that crossing lies on the arc between
                                // from and to.
                                bool onfromto = SurveyMaths.IsPointOnArc(from.GetPointD(), to.GetPointD(), cen.GetPointD(),
                                    result[upper].X, result[upper].Y, false);
                                bool ontofrom = SurveyMaths.IsPointOnArc(from.GetPointD(), to.GetPointD(), cen.GetPointD(),
                                    result[lower].X, result[lower].Y, false);
                                if (!onfromto && !ontofrom) // arc above zero line
                                {
                                    // Only the centre is marked here, which restores its mark from
                                    // the circle-centre step; the ends are left to the marking of
                                    // the first step.
                                    if (cen.north > 0.001 && from.north > 0.001
                                        && to.north > 0.001 && !armpointsToDelete.ContainsKey(cen.ptno))
                                    {
                                        armpointsToDelete.Add(cen.ptno, true);
                                    }
                                }
                                else if ((uint)arcpoints[ptNoCount] == (uint)arcpoints[ptNoCount + 1]) // circle
                                {
                                    upper = result[1].Y > result[0].Y ? 0 : 1; lower = upper == 0 ? 1 : 0;
                                    // The to point moves onto one crossing, and a new join point
                                    // at the other crossing becomes the arc's from, turning the
                                    // circle into an arc between the crossings.
                                    ShiftAndKeepPoint(to, result[lower], pointsInUse, armpointsToDelete);
                                    MClayer fromLay = null;
                                    MCarc arc = mcd.GetMCArcByPoints(new uint[] { (uint)arcpoints[ptNoCount],
                                            (uint)arcpoints[ptNoCount+1], (uint)arcpoints[ptNoCount+2] }, ref fromLay);
                                    if (arc != null)
                                    {
                                        mcd.AddMCPoint(ref newFromNumber, fromLay, result[upper].X, result[upper].Y, -10000,
                                            false, 0, MC_Constants.DGS_CODE_JOIN_ANY);
                                        arc.from = newFromNumber;
                                        if (!pointsInUse.ContainsKey(newFromNumber))
                                            pointsInUse.Add(newFromNumber, true);
                                    }
                                }
                                else // line or arc above zero line
                                {
                                    // When both ends are marked they move onto the two crossings;
                                    // when only one is, only that end moves.
                                    if (armpointsToDelete.ContainsKey(from.ptno) && armpointsToDelete.ContainsKey(to.ptno))
                                    {
                                        ShiftAndKeepPoint(from, result[upper], pointsInUse, armpointsToDelete);
                                        ShiftAndKeepPoint(to, result[lower], pointsInUse, armpointsToDelete);
                                    }
                                    else if (armpointsToDelete.ContainsKey(from.ptno))
                                    {
                                        ShiftAndKeepPoint(from, result[upper], pointsInUse, armpointsToDelete);
                                    }
                                    else if (armpointsToDelete.ContainsKey(to.ptno))
                                    {
                                        ShiftAndKeepPoint(to, result[lower], pointsInUse, armpointsToDelete);
                                    }
                                    else
                                    {
                                        MClayer fromLay = null;
                                        MCarc arc = mcd.GetMCArcByPoints(new uint[] { (uint)arcpoints[ptNoCount],
                                            (uint)arcpoints[ptNoCount+1], (uint)arcpoints[ptNoCount+2] }, ref fromLay);
                                        if (arc != null && onfromto && ontofrom)// arc goes above and below zero line
                                        {
                                            // The spanning arc is replaced by two arcs around the
                                            // same centre, from to new-to and new-from to to, with
                                            // new join points at the crossings.
                                            mcd.DeleteArc(fromLay, arc.ID);
                                            mcd.AddMCPoint(ref newFromNumber, fromLay, result[upper].X, result[upper].Y, -10000,
                                                false, 0, MC_Constants.DGS_CODE_JOIN_ANY);
                                            mcd.AddMCPoint(ref newToNumber, fromLay, result[lower].X, result[lower].Y, -10000,
                                                false, 0, MC_Constants.DGS_CODE_JOIN_ANY);
                                            if (!pointsInUse.ContainsKey(newFromNumber))
                                                pointsInUse.Add(newFromNumber, true);
                                            if (!pointsInUse.ContainsKey(newToNumber))
                                                pointsInUse.Add(newToNumber, true);
                                            fromLay.AddArc(this.mcd.NextId(), -1, from.ptno, cen.ptno, newToNumber);
                                            fromLay.AddArc(this.mcd.NextId(), -1, newFromNumber, cen.ptno, to.ptno);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                for (int ptNoCount = 0; ptNoCount < linepoints.Count; ptNoCount = ptNoCount + 2)
                {
                    if ((ptNoCount + 1) < linepoints.Count)
                    {
                        MCfilept from = mcd.GetFilePoint((UInt32)linepoints[ptNoCount]);
                        MCfilept to = mcd.GetFilePoint((UInt32)linepoints[ptNoCount + 1]);
                        if (from != null && to != null)
                        {
                            // Only lines with exactly one marked end are trimmed: that end moves
                            // to the line's crossing with north 0 and is unmarked. Lines with both
                            // ends marked go with their points.
                            if (!armpointsToDelete.ContainsKey(from.ptno) || !armpointsToDelete.ContainsKey(to.ptno))
                            {
                                if (armpointsToDelete.ContainsKey(from.ptno) || armpointsToDelete.ContainsKey(to.ptno))
                                {
                                    double eas = 0;
                                    double nor = 0;
                                    if (SurveyMaths.linesIntersect(from.east, from.north, to.east, to.north,
                                        -1000, 0, 1000, 0, ref eas, ref nor))
                                    {
                                        if (armpointsToDelete.ContainsKey(from.ptno))
                                        {
                                            from.SetPosition(eas, nor);
                                            armpointsToDelete.Remove(from.ptno);
                                        }
                                        else
                                        {
                                            to.SetPosition(eas, nor);
                                            armpointsToDelete.Remove(to.ptno);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Points go first, then lines and arcs in all layers that still use the marked
                // numbers.
                DeletePoints(armpointsToDelete);
                DeleteLinesByPointNo(armpointsToDelete, true);
                DeleteArcsByPointNo(armpointsToDelete, true);
            }

            return armpointsToDelete;
        }

        private void ShiftAndKeepPoint(MCfilept pt, PointD newpos, SortedList pointsInUse, SortedList pointsToDelete)
        {
            // Moves the point, records it as in use and unmarks it, so it survives the final
            // deletion.
            pt.SetPosition(newpos);
            if (!pointsInUse.ContainsKey(pt.ptno))
                pointsInUse.Add(pt.ptno, true);
            if (pointsToDelete.ContainsKey(pt.ptno))
                pointsToDelete.Remove(pt.ptno);
        }

        // should only be called for a default DGS job
        // points can get left behind when the pen is lifted off.
        public void RemoveDGSPointsNotInUse(LayerManager LayerMng, SortedList pointsInUse)
        {
            // Deletes each point, text-coded ones included, that has neither a zero code nor a
            // point-cross code, is not in pointsInUse, and may be deleted according to the layer
            // manager.
            SortedList allpoints = this.GetAllPoints();
            SortedList dataPoints = new SortedList();
            foreach (uint pointNo in allpoints.Keys)
            {
                MCfilept pt = GetFilePoint(pointNo);
                if (pt != null && !MC_Constants.IsDGSZeroCode(pt.code)
                    && !MC_Constants.IsDGSPointCrossCode(pt.code))
                {
                    if (!pointsInUse.ContainsKey(pointNo) && LayerMng.CanPointDelete(pointNo))
                        dataPoints.Add(pointNo, true);
                }
            }
            if (dataPoints.Count > 0)
                DeletePoints(dataPoints);
        }

        //================= delete deleted objects from ============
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
            // The layer manager gathers its deleted entities, their MC records are removed, and
            // then invalid internal layers are cleared.
            SortedList<long, Entity> objects = new SortedList<long, Entity>();
            LayerMng.RemoveDeletedEntities(objects);
            DeleteEntities(LayerMng, objects, forceDelete);
            ResetInternalLayers(LayerMng);
        }
        //================= sql3 changes ============
        public void RemoveDuplicateLinesArcs(string layername)
        {
            MClayer lay = GetLayer(layername);
            List<MCline> linelist = new List<MCline>();
            // Checks every line in every layer. A line with a missing end point is deleted. Two
            // lines whose ends coincide, in either direction, form a pair: the line being checked
            // is marked to delete (true) and its twin to keep (false), and the first mark on an ID
            // stands. Example: for twin lines A and B with A checked first, A is deleted and B
            // kept; DeleteLines skips internal layers.
            foreach (long id in mcd.MClayerlist.Keys)
            {
                MClayer fromlay = mcd.MClayerlist[id];
                if (fromlay != null)
                {
                    foreach (MCline l in fromlay.lines)
                        linelist.Add(l);
                }
            }

            SortedList<long, bool> deletelines = new SortedList<long, bool>();
            if (linelist.Count > 0)
            {
                foreach (MCline line1 in linelist)
                {
                    MCfilept pt1from = mcd.GetFilePoint(line1.from);
                    MCfilept pt1to = mcd.GetFilePoint(line1.topt);
                    long lineID = line1.ID;
                    if (pt1from == null || pt1to == null)
                    {
                        if (!deletelines.ContainsKey(line1.ID))
                            deletelines.Add(line1.ID, true);
                    }
                    else
                    {
                        foreach (long id in mcd.MClayerlist.Keys)
                        {
                            MClayer tolay = mcd.MClayerlist[id];
                            if (tolay != null)
                            {
                                foreach (MCline line2 in tolay.lines)
                                {
                                    if (lineID != line2.ID)
                                    {
                                        MCfilept pt2from = mcd.GetFilePoint(line2.from);
                                        MCfilept pt2to = mcd.GetFilePoint(line2.topt);
                                        if (pt2from != null && pt2to != null)
                                        {
                                            if ((pt1from.IsSamePoint(pt2from) && pt1to.IsSamePoint(pt2to)) ||
                                                (pt1from.IsSamePoint(pt2to) && pt1to.IsSamePoint(pt2from)))
                                            {
                                                if (!deletelines.ContainsKey(line2.ID))
                                                    deletelines.Add(line2.ID, false);
                                                if (!deletelines.ContainsKey(line1.ID))
                                                    deletelines.Add(line1.ID, true);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (deletelines.Count > 0)
                DeleteLines(deletelines);
        }

        public void RemoveDuplicatePoints(string layername)
        {
            if (mcd == null)
                return;
            // Finds pairs of points at the same east and north where the first is listed in a
            // layer that isn't rejected. The twin's number becomes the key and the layer point's
            // number the value, and a pair is skipped when either number is already a key. Only
            // when at least two pairs exist are lines and arcs re-pointed from value to key and
            // the value points deleted. Example: layer point 10 and point 25 coincide, so lines
            // through 10 then use 25 and 10 is deleted.
            SortedList<uint, uint> duplicates = new SortedList<uint, uint>();
            foreach (long key in mcd.MClayerlist.Keys)
            {
                MClayer fromlay = mcd.MClayerlist[key];
                if (fromlay != null && !fromlay.RejectThisLayer)
                {
                    foreach (MCpoint pt in fromlay.points)
                    {
                        uint numb = pt.ptno;
                        MCfilept pt1 = mcd.GetFilePoint(numb);
                        if (pt1 != null)
                        {
                            IEnumerator mcpts = GetMCPointEnum();
                            // Scans every file point against pt1; the loop ends once MoveNext
                            // returns false.
                            for (MCfilept pt2 = mcpts.MoveNext() ? (File_MCD.MCfilept)mcpts.Current : null; pt2 != null; pt2 = mcpts.MoveNext() ? (File_MCD.MCfilept)mcpts.Current : null)
                            {
                                if (pt2.ptno != numb && SurveyMaths.issamepoint(pt1.east, pt2.east) &&
                                    SurveyMaths.issamepoint(pt1.north, pt2.north))
                                {
                                    if (!duplicates.ContainsKey(pt2.ptno) && !duplicates.ContainsKey(numb))
                                        duplicates.Add(pt2.ptno, numb);
                                }
                            }
                        }
                    }
                }
            }

            if (duplicates.Count > 1)
            {
                foreach (long key in mcd.MClayerlist.Keys)
                {
                    MClayer fromlay = mcd.MClayerlist[key];
                    if (fromlay != null)
                    {
                        foreach (uint numb in duplicates.Keys)
                        {
                            uint numb2 = duplicates[numb];
                            bool delete = false;
                            if (fromlay.lines != null)
                            {
                                foreach (MCline line in fromlay.lines)
                                {
                                    if (line.ContainsPoint(numb2))
                                    {
                                        line.ChangePoint(numb2, numb);
                                    }
                                }
                            }
                            if (!delete && fromlay.arcs != null)
                            {
                                foreach (MCarc arc in fromlay.arcs)
                                {
                                    if (arc.ContainsPoint(numb2))
                                    {
                                        arc.ChangePoint(numb2, numb);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (duplicates.Count > 1)
            {
                SortedList pointlist = new SortedList();
                foreach (long key in mcd.MClayerlist.Keys)
                {
                    MClayer fromlay = mcd.MClayerlist[key];
                    if (fromlay != null)
                    {
                        foreach (uint numb in duplicates.Keys)
                        {
                            uint numb2 = duplicates[numb];
                            bool delete = false;
                            if (fromlay.lines != null)
                            {
                                foreach (MCline line in fromlay.lines)
                                {
                                    if (line.ContainsPoint(numb2))
                                    {
                                        delete = true;
                                        if (pointlist.ContainsKey(numb2))
                                            break;
                                        pointlist.Add(numb2, false);
                                        break;
                                    }
                                }
                            }
                            if (!delete && fromlay.arcs != null)
                            {
                                foreach (MCarc arc in fromlay.arcs)
                                {
                                    if (arc.ContainsPoint(numb2))
                                    {
                                        if (pointlist.ContainsKey(numb2))
                                            break;
                                        pointlist.Add(numb2, false);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                {
                    // Each value point is listed once, and these are the points deleted.
                    SortedList newlist = new SortedList();
                    foreach (uint numb in duplicates.Keys)
                    {
                        uint numb2 = duplicates[numb];
                        if (!newlist.ContainsKey(numb2))
                            newlist.Add(numb2, false);
                    }
                    DeletePoints(newlist);
                }
            }
        }

        public void ChangeAllNonDGSEntitiesToLayer(string layername)
        {
            // Moves points, lines, arcs and texts, keeping their IDs, into the named layer from
            // every other layer that isn't rejected, system, DGS or polyline, then empties those
            // source lists. Does nothing if the target layer doesn't exist.
            MClayer tolay = GetLayer(layername);
            if (tolay != null)
            {
                long tolayID = tolay.ID;
                foreach (long key in mcd.MClayerlist.Keys)
                {
                    MClayer fromlay = mcd.MClayerlist[key];
                    if (tolayID != fromlay.ID && !fromlay.RejectThisLayer && !fromlay.system
                        && !MC_Constants.IsDGSLayer(fromlay.name)
                        && !MC_Constants.IsPolyline(fromlay.name))
                    {
                        foreach (MCpoint pt in fromlay.points)
                        {
                            tolay.points.Add(pt);
                        }
                        fromlay.points.Clear();
                        foreach (MCline line in fromlay.lines)
                        {
                            tolay.lines.Add(line);
                        }
                        fromlay.lines.Clear();
                        foreach (MCarc arc in fromlay.arcs)
                        {
                            tolay.arcs.Add(arc);
                        }
                        fromlay.arcs.Clear();
                        foreach (MCtext txt in fromlay.texts)
                        {
                            tolay.texts.Add(txt);
                        }
                        fromlay.texts.Clear();
                    }
                }
            }
        }

        public void ChangeLayer(uint ptno, long newLayerID)
        {
            // Removes the first entry with this point number from the first other layer that lists
            // it, then adds the point to the target layer under that entry's ID, or under a new ID
            // if no entry was found.
            long ptid = 0;
            foreach (long key in mcd.MClayerlist.Keys)
            {
                MClayer fromlay = mcd.MClayerlist[key];
                if (newLayerID != fromlay.ID)
                {
                    MCpoint remove = null;
                    foreach (MCpoint pt in fromlay.points)
                    {
                        if (pt.ptno == ptno)
                        {
                            remove = pt;
                            ptid = pt.ID;
                            break;
                        }
                    }
                    if (remove != null)
                    {
                        fromlay.points.Remove(remove);
                        break;
                    }
                }
            }
            foreach (long key in mcd.MClayerlist.Keys)
            {
                MClayer lay = mcd.MClayerlist[key];
                if (newLayerID == lay.ID)
                {
                    lay.AddPoint(ptid == 0 ? this.mcd.NextId() : ptid, ptno, true);
                    break;
                }
            }
        }

        public bool ChangeLayer(LayerManager LayerMng, Entity currentEntity,
            int newix, bool select)
        {
            return ChangeLayer(LayerMng, currentEntity, newix, select, true, true);
        }
        public bool ChangeLayer(LayerManager LayerMng, Entity currentEntity,
            int newix, bool select, bool resetMCData)
        {
            return ChangeLayer(LayerMng, currentEntity, newix, select, resetMCData, true);
        }       
        public bool ChangeLayer(LayerManager LayerMng, Entity currentEntity,
            int newix, bool select, bool resetMCData, bool disposeNow)
        {
            // Moves a drawn entity by building a copy of its exact type for layer newix and adding
            // it to the drawing and the MC layer. Points keep their ID and are added with
            // UniqueAdd; their file point is read first and saved back under the same number at
            // the end, since the cleanup can remove it through mcd.DeletePoint. Returns false only
            // for a null entity; an unsupported type returns true with nothing done.
            MCfilept pt = null;
            uint point = 0;
            Entity newobject = null;
            if (currentEntity == null)
                return false;
            if (currentEntity.GetType() == typeof(DrawText))
            {
                newobject = new DrawText(this.dac, (DrawText)currentEntity);
            }
            else if (currentEntity.GetType() == typeof(DrawImage))
            {
                newobject = new DrawImage(this.dac, (DrawImage)currentEntity);
            }
            else if (currentEntity.GetType() == typeof(DrawPoint))
            {
                point = currentEntity.GetPointNo(0);
                pt = mcd.GetFilePoint(point);
                newobject = new DrawPoint(this.dac, (DrawPoint)currentEntity);
                newobject.ID = currentEntity.ID;
                newobject.UniqueAdd = true;
            }
            else if (currentEntity.GetType() == typeof(DrawLine))
            {
                newobject = new DrawLine(this.dac, (DrawLine)currentEntity);
            }
            else if (currentEntity.GetType() == typeof(Draw2PointArc))
            {
                newobject = new Draw2PointArc(this.dac, (Draw2PointArc)currentEntity);
            }
            if (newobject != null)
            {
                // The old entity is disposed only when disposeNow is set and its Final allows it.
                if (disposeNow && currentEntity.Final())
                    currentEntity.Dispose();
                // The forced cleanup removes the MC records of entities the layer manager holds as
                // deleted before the copy is added.
                if (resetMCData)
                    RemoveDeletedEntities(LayerMng, true);
                newobject.AddNewObject(newix, false, true);
                newobject.AddObjectToMCLayer(newix, -1);
                newobject.Selected = select;
                newobject.RecentEntry = true;
                if (newobject.GetType() == typeof(DrawPoint) && pt != null)
                    this.mcd.SaveMCPoint(point, pt);
            }
            return true;
        }

        public ArrayList ResetDGSZeroPointSymbols(bool fromDraw)
        {
            // Gives each zero-coded point the join symbol, or the point-cross symbol when fromDraw
            // is set and the point is in the line and arc point set. A symbol missing from the job
            // gives index -1, clamped to 0. Returns the zero points' numbers.
            ArrayList zeropts = new ArrayList();
            SortedList hasline = this.GetLineArcPoints();
            int joinsymbol = GetSymbolIndex(MC_Constants.SymbolType.Symbol, MC_Constants.DGS_CODE_JOIN_ANY);
            if (joinsymbol < 0) joinsymbol = 0;
            int crsssymbol = GetSymbolIndex(MC_Constants.SymbolType.Symbol, MC_Constants.DGS_CODE_POINT_CROSS);
            if (crsssymbol < 0) crsssymbol = 0;
            foreach (uint pointNo in mcd.MCpointlist.Keys)
            {
                MCfilept pt = mcd.MCpointlist[pointNo];
                if (MC_Constants.IsDGSZeroCode(pt.code))
                {
                    zeropts.Add(pt.ptno);
                    if (!fromDraw || !hasline.ContainsKey(pt.ptno))
                        pt.SetSymbol(MC_Constants.DGS_CODE_JOIN_ANY, joinsymbol);
                    else
                        pt.SetSymbol(MC_Constants.DGS_CODE_POINT_CROSS, crsssymbol);
                }
            }
            return zeropts;
        }

        public SortedList<uint, bool> GetAllCircleCentrePoints()
        {
            // Collects the centre of every arc, full circle or not, with false values.
            SortedList<uint, bool> points = new SortedList<uint, bool>(64);
            foreach (MClayer fromlay in mcd.MClayerlist.Values)
            {
                foreach (MCarc arc in fromlay.arcs)
                {
                    if (!points.ContainsKey(arc.centre))
                        points.Add(arc.centre, false);
                }
            }
            return points;
        }

        public ArrayList GetAllCirclePoints()
        {
            // Holds a (from, centre) pair for each arc in layer order, repeats included.
            ArrayList points = new ArrayList();
            foreach (MClayer fromlay in mcd.MClayerlist.Values)
            {
                foreach (MCarc arc in fromlay.arcs)
                {
                    points.Add(arc.from);
                    points.Add(arc.centre);
                }
            }
            return points;
        }
        //======= used by console annotator to reset dgs circle symbols ======
        public void ResetArcCentrePointSymbols(string from, string to)
        {
            // Arc centre points whose code equals from, or all of them when from is empty, get the
            // symbol named to; a missing symbol clamps to index 0.
            SortedList<uint, bool> points = GetAllCircleCentrePoints();
            if (points.Count > 0)
            {
                int crsssymbol = GetSymbolIndex(MC_Constants.SymbolType.Symbol, to);
                if (crsssymbol < 0) crsssymbol = 0;
                foreach (uint pointNo in mcd.MCpointlist.Keys)
                {
                    if (points.ContainsKey(pointNo))
                    {
                        MCfilept pt = mcd.MCpointlist[pointNo];
                        if (pt != null)
                        {
                            if (String.IsNullOrEmpty(from) || pt.code == from)
                                pt.SetSymbol(to, crsssymbol);
                        }
                    }
                }
            }
        }

        public void ResetAllSymbolIds()
        {
            // Each point's stored symbol number is compared with its code's current symbol index
            // plus one and reset when they differ, so a code with no symbol gives 0.
            SortedList<uint, bool> points = new SortedList<uint, bool>(64);
            foreach (uint pointNo in mcd.MCpointlist.Keys)
            {
                MCfilept pt = mcd.MCpointlist[pointNo];
                if (pt != null)
                {
                    pt.IsZeroPoint(); // resets DGS Pen Entity
                    int crsssymbol = GetSymbolIndex(MC_Constants.SymbolType.Symbol, pt.code) + 1;
                    if (pt.circle != crsssymbol)
                    {
                        pt.SetSymbol(pt.code, crsssymbol); // will reset any deleted symbols as well
                    }
                }
            }
        }
        // return annoEntityIDs ->  annotations needing to be deleted
        public void DeleteLinkedAnnotations(LayerManager LayerMng, SortedList annoEntityIDs)
        {
            // Asks the layer manager for annotations linked to the given IDs and deletes them as
            // texts, without forcing.
            if (annoEntityIDs == null || annoEntityIDs.Keys.Count == 0)
                return;    // has been called from console points, but no symbolic refs to delete  
            SortedList<long, Entity> linkedAnnotations = LayerMng.GetLinkedAnnotations(annoEntityIDs);
            if (linkedAnnotations.Count > 0)
                DeleteEntities(LayerMng, linkedAnnotations, false, typeof(DrawText));
        }


        public void UpdateTrianglePointNumbers(uint oldptno, uint newptno)
        {
            mcd.SurfaceMng.UpdateMCDTrianglePointNumbers(oldptno, newptno);
        }
        // surfaces (TINS)  -   The Job File functions
        // also refer:  UpdateSurfaceForDrawing ()
        public MCSurface GetNaturalSurface()
        {
            // Returns the in-use surface whose name matches the settings' natural surface name
            // ignoring case, or null; GetJobSurfaces may create the job's empty surface container
            // first.
            string surface = this.PgmSet.GetGeneralSettings.NaturalSurfaceName;
            ArrayList jobsurfaces = this.GetJobSurfaces();
            foreach (MCSurface surf in jobsurfaces)
            {
                if (surf.InUse && surf.Name.Equals(surface, StringComparison.InvariantCultureIgnoreCase))
                    return surf;
            }
            return null;
        }

        public int GetActiveSurfaceCount()
        {
            // Counts in-use surfaces; a missing MCD, surface container or list gives 0.
            int activeSurfaces = 0;
            if (mcd != null && mcd.SurfaceData != null && mcd.SurfaceData.SurfacesData != null)
            {
                foreach (object obj in mcd.SurfaceData.SurfacesData)
                {
                    if (((MCSurface)obj).InUse)
                        activeSurfaces++;
                }
            }
            return activeSurfaces;
        }
        public MCSurface GetSurface(string name)
        {
            if (String.IsNullOrEmpty(name))
                return null;
            return mcd.SurfaceData.GetSurface(name);
        }
        public bool GetIsSurfaceActive()
        {
            if (mcd != null && mcd.SurfaceData != null && mcd.SurfaceData.SurfacesData != null)
            {
                foreach (object surf in mcd.SurfaceData.SurfacesData)
                {
                    if (((MCSurface)surf).InUse)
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

        public void SetSurfaceToPlot(string surfaceToPlot, bool cont, bool tri, bool single)
        {
            // Each surface first saves its draw flags and then has contours and triangles turned
            // off; only an in-use surface named surfaceToPlot gets cont and tri back. With single
            // set, every other surface is taken out of use, and so is the named one if it wasn't
            // in use. RestoreSurfaceDrawSettings brings the saved flags back.
            foreach (MCSurface surface in mcd.SurfaceData.SurfacesData)
            {
                surface.SaveDrawSettings();
                surface.DrawContours = surface.DrawTriangles = false;
                if (surface.InUse && surface.Name == surfaceToPlot)
                {
                    surface.DrawContours = cont;
                    surface.DrawTriangles = tri;
                }
                else if (single)
                {
                    surface.InUse = false;
                }
            }
        }

        public void RestoreSurfaceDrawSettings()
        {
            foreach (object surface in mcd.SurfaceData.SurfacesData)
            {
                ((MCSurface)surface).RestoreDrawSettings();
            }
        }

        public void RenameSurfaceSelection(string oldName, string newName)
        {
            // The selection name is checked first, so a surface that uses oldName for both gets
            // only its selection renamed.
            foreach (MCSurface surface in mcd.SurfaceData.SurfacesData)
            {
                if (oldName == surface.SelectionData)
                {
                    surface.SelectionData = newName;
                }
                else if (oldName == surface.BoundaryData)
                {
                    surface.BoundaryData = newName;
                }
            }
        }

        public void RenameSurfacePoints(string oldName, string newName)
        {
            foreach (object surface in mcd.SurfaceData.SurfacesData)
            {
                ((MCSurface)surface).RenameSurfacePoints(oldName, newName);
            }
        }

        public ArrayList GetJobSurfaces()
        {
            // The surface container is created on first use, so it exists before its list is read.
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
            // Loads the surface type list. When the job has no surface list or a different count,
            // it creates each type whose short name the job lacks and then reads the list again,
            // so this call can add surfaces to the job. activeCount is the number of surfaces in
            // use, and a null list gives 0.
            ListSurfaceTypesSelectionManager tmp = new ListSurfaceTypesSelectionManager(dac);
            tmp.LoadList();
            ArrayList list = mcd.GetSurfaces();
            if (list == null || tmp.Count != list.Count) // add missing surfaces
            {
                foreach (ListEntityBase le in tmp.TheList)
                {
                    if (!mcd.HasSurface(le.ShortName))
                        this.CreateNewJobSurface(le.ShortName);
                }
                list = mcd.GetSurfaces();
            }
            activeCount = 0;
            if (list != null)
            {
                foreach (object o in list)
                {
                    if (((MCSurface)o).InUse)
                        activeCount++;
                }
            }
            return list;
        }

        public void CreateSurfaceManagers(CurrentSettings set)
        {
            mcd.CreateManagers(set);
        }
        public void CreateNewJobSurface(string name)
        {
            // Colours come from the colour settings for the name and the lower-cased natural
            // surface name; contour steps and draw flags come from the view settings.
            MCSurface newsurface = new MCSurface(0, name, name,
                PgmSet.GetColourSettings.GetSurfaceColors(name, PgmSet.GetGeneralSettings.NaturalSurfaceName.ToLower()), // inital selection
             this.PgmSet.GetViewSettings.MinorContourStep, this.PgmSet.GetViewSettings.MajorContourStep,
             this.PgmSet.GetViewSettings.DrawContours, this.PgmSet.GetViewSettings.DrawTriangles);
            mcd.SetSurface(newsurface);
        }
        public void SetJobSurfaces(ArrayList surfaces)
        {
            foreach (MCSurface surface in surfaces)
            {
                mcd.SetSurface(surface);
            }
        }

        public bool UpdateJobSurface(string surface, string pointSelectionName, bool surfaceActive, bool external)
        {
            return UpdateJobSurface(surface, pointSelectionName, surfaceActive, external, false, false, false);
        }
        // returns isnewsurface -> adds the surface to the list
        public bool UpdateJobSurface(string surface, string pointSelectionName, bool surfaceActive, bool external,
            bool allData, bool resetDeleted, bool resetVisible)
        {
            // Returns true when a surface with exactly this name existed and was updated, and
            // false when a new one is created. A surface with no selection name and allData off is
            // marked external. The view's contour and triangle flags are switched on if any in-use
            // surface draws them, and never switched off here. resetVisible turns both draw flags
            // on for every in-use surface.
            bool ShowTriangles = false;
            bool ShowContours = false;
            bool isnewsurface = false;
            foreach (MCSurface surf in  this.mcd.SurfaceData.SurfacesData)
            {
                if (surf.Name == surface)
                {
                    surf.SelectionData = pointSelectionName;
                    surf.InUse = surfaceActive;
                    surf.AllData = allData;
                    if (String.IsNullOrEmpty(pointSelectionName) && allData == false) //console surface
                        surf.ExternalSource = true;
                    else
                        surf.ExternalSource = external;
                    if (resetDeleted)
                        surf.ResetDeletedTriangles();
                    isnewsurface = true;
                }
                if (surf.InUse)
                {
                    if (resetVisible)
                    {
                        surf.DrawContours = true;
                        surf.DrawTriangles = true; 
                    }
                    if (surf.DrawContours)
                        ShowContours = true;
                    if (surf.DrawTriangles)
                        ShowTriangles = true;
                }
            }
            if (ShowContours)
                PgmSet.GetViewSettings.DrawContours = ShowContours;
            if (ShowTriangles)
                PgmSet.GetViewSettings.DrawTriangles = ShowTriangles;
            if (!isnewsurface)
            {
                // The new surface's colours use its own name for both arguments, unlike
                // CreateNewJobSurface.
                MCSurface newsurface = new MCSurface(0, surface, surface,
                    PgmSet.GetColourSettings.GetSurfaceColors(surface, surface.ToLower()),
                 this.PgmSet.GetViewSettings.MinorContourStep, this.PgmSet.GetViewSettings.MajorContourStep,
                 this.PgmSet.GetViewSettings.DrawContours, this.PgmSet.GetViewSettings.DrawTriangles);
                newsurface.InUse = surfaceActive;
                newsurface.SelectionData = pointSelectionName;
                newsurface.AllData = allData;
                if (String.IsNullOrEmpty(newsurface.SelectionData) && allData == false)
                    newsurface.ExternalSource = true;
                mcd.SetSurface(newsurface);
            }
            return isnewsurface;
        }

        // note = None of the drawing areas interfere with trianglemng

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
            return GetMergedTriangleMng().RemoveDuplicates(mcd.SurfaceMng);
        }

        public ArrayList GetTrianglePoints()
        {
            return mcd.GetTrianglePoints(null);
        }

        public TriangleDataManager GetMergedTriangleMng()
        {
            return mcd.MergedTriangleMng;
        }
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
            // Merged or temporary triangles are cleared first, then only those of the surface with
            // this exact name.
            mcd.ClearMergeOrTempTriangles();
            foreach (MCSurface surface in mcd.SurfaceData.SurfacesData)
            {
                if (name == surface.Name)
                {
                    surface.ClearTriangles();
                }
            }
        }

        public void ClearTriangles()
        {
            // Merged or temporary triangles are cleared first, then those of every surface that is
            // not from an external source.
            mcd.ClearMergeOrTempTriangles();
            foreach (MCSurface surface in mcd.SurfaceData.SurfacesData)
            {
                if (!surface.ExternalSource)
                    surface.ClearTriangles();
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

        public void GetDuplicateContourablePoints(ref ArrayList duplicates, string SurfaceName)
        {
            // Appends a duplic wrapper for each of the surface's triangle points that exists and
            // is contourable against the null height; the caller's list is not cleared.
            ArrayList list = GetTrianglePoints(SurfaceName);
            foreach (uint pointnumb in list)
            {
                MCfilept pt = (MCfilept)mcd.MCpointlist[pointnumb];
                if (pt != null && pt.Contourable(PgmSet.NULLHeightWorld))
                {
                    duplic mcd_pt = new duplic(pt);
                    duplicates.Add(mcd_pt);
                }
            }
        }


        public TrianglePointHeight GetTrianglePointHeight(uint point)
        {
            return mcd.MergedTriangleMng.GetTrianglePointHeight(point);
        }

        public uint FindMergedTrianglePoint(double east, double north)
        {
            return mcd.MergedTriangleMng.FindTrianglePoint(east, north);
        }

        public uint GetNextNewTrianglePointNumber()
        {
            // Starts 1000 above the highest point number, lets the merged triangle manager and
            // then the boundary data move the number on, and returns the result. Example: a
            // highest point of 540 gives 1540 as the starting value.
            uint pointNo = 0;
            mcd.GetHighestPointNo(ref pointNo);
            pointNo = mcd.MergedTriangleMng.NextNewTrianglePointNumber(pointNo + 1000);
            return this.mcd.SurfaceData.GetNextBoundaryPointNumber(pointNo);
        }
        //=================  file scans ==========================

        public int GetSymbolIndex(string type, string symbol)
        {
            // Any type other than exactly "Symbol" is treated as a line style.
            MC_Constants.SymbolType symkey =
                (type == "Symbol" ? MC_Constants.SymbolType.Symbol : MC_Constants.SymbolType.Linestyle);
            return GetSymbolIndex(symkey, symbol);
        }

        public int GetSymbolIndex(MC_Constants.SymbolType func, string symbol)
        {
            // Returns the list position of the first non-deleted entry whose name matches ignoring
            // case, or -1. Deleted entries still take positions, so the index is a position in the
            // full list.
            int index = -1;
            if (func == MC_Constants.SymbolType.Symbol && mcd.MCsymbollist.Count > 0)
            {
                for (int i = 0; i < mcd.MCsymbollist.Count; i++)
                {
                    MCsymbol em = (MCsymbol)mcd.MCsymbollist[i];
                    if (!em.Deleted)
                    {
                        if (String.Compare(em.name, symbol, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return i;
                        }
                    }
                }
            }
            else if (func == MC_Constants.SymbolType.Linestyle && mcd.MClinestylelist.Count > 0)
            {
                for (int i = 0; i < mcd.MClinestylelist.Count; i++)
                {
                    MCsymbol em = (MCsymbol)mcd.MClinestylelist[i];
                    if (!em.Deleted)
                    {
                        if (String.Compare(em.name, symbol, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return i;
                        }
                    }
                }
            }
            return index;
        }

        public int Add_Point_Symbol_To_Drawing(string codeActual)
        {
            // Tries to add the symbol, then returns its index, which is -1 when it is found
            // neither in the job nor in the scanned list.
            Add_Symbol_To_Drawing(MC_Constants.SymbolType.Symbol, codeActual);
            return GetSymbolIndex(MC_Constants.SymbolType.Symbol, codeActual);
        }

        public bool Add_Symbol_To_Drawing(string type, string codeActual)
        {
            MC_Constants.SymbolType symkey =
                (type == "Symbol" ? MC_Constants.SymbolType.Symbol : MC_Constants.SymbolType.Linestyle);
            return Add_Symbol_To_Drawing(symkey, codeActual);
        }
        // refer: -> MCD_ListSymbols
        public bool Add_Symbol_To_Drawing(MC_Constants.SymbolType symkey, string codeActual)
        {
            // Returns true only when the symbol was missing from the job, was found ignoring case
            // in a freshly scanned symbol list, and was added; a symbol already in the job returns
            // false.
            bool found = false;
            string[] symbols = mcd.GetAllSymbols(symkey);
            if (symbols != null)
            {
                foreach (string symbol in symbols)
                {
                    if (!String.IsNullOrEmpty(symbol) && String.Compare(codeActual, symbol, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        found = true;
                        break;
                    }
                }
            }
            if (found)
                found = false;
            else
            {
                ListSymbolSelectionManager ls = new ListSymbolSelectionManager(dac);
                ls.LoadList(symkey, null, 1); // scan dirs for new symbol entries
                foreach (ListEntityBase le in ls.TheList)
                {
                    if (String.Compare(codeActual, le.ShortName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        SetSymbol(symkey, "Add", le);
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        public int AddUpdateJobSymbol(MC_Constants.SymbolType type, ListEntityBase le)
        {
            // Chooses Update when a non-deleted job symbol with that name exists, marking the list
            // entry as in the job, and Add otherwise; returns SetSymbol's count.
            string action = "Add";
            if (GetSymbolIndex(type, le.ShortName) > -1)
            {
                action = "Update";
                le.InJob = true;
            }
            return SetSymbol(type, action, le);
        }
        // if there are name changes, the appropriate draw/save methods will need to
        // be called to explicitly update the mimages and mlink files
        // this looks like the current table only is used
        // MCD symbol methods ->  MCD_Symbol.cs
        public int SetSymbol(MC_Constants.SymbolType func, string action, ListEntityBase le)
        {
            // Update reloads each name match from its file, or clears its deleted flag when the
            // file is gone; Add creates, loads and adds a symbol unless loading left it deleted.
            // Adding a point symbol also re-resolves every point's symbol. count is the number of
            // symbols added plus line styles reloaded, and point symbol updates add nothing. Each
            // call for either kind writes a job log line, whatever the action string.
            int count = 0;
            if (func == MC_Constants.SymbolType.Symbol)
            {
                if (action == "Update")
                {
                    for (int i = 0; i < mcd.MCsymbollist.Count; i++)
                    {
                        if (String.Compare(((MCsymbol)mcd.MCsymbollist[i]).name,
                                le.ShortName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (File.Exists(le.LongName))// Could have been deleted since
                                ((MCsymbol)mcd.MCsymbollist[i]).Update(le.LongName);
                            else// reset to active since selected
                                ((MCsymbol)mcd.MCsymbollist[i]).Deleted = false;
                        }
                    }
                }
                else if (action == "Add")
                {
                    MCsymbol em = MCsymbol.CreateMCsymbol(mcd.IsUndoRedo);
                    em.name = le.ShortName;
                    em.Update(le.LongName);
                    if (!em.Deleted)
                    {
                        count++;
                        mcd.AddUniqueSymbol(func, em);
                        mcd.ResetAllPointSymbols();
                    }
                }
                this.dac.JobLogMng.WriteLine("<SYM " + le.ShortName + ":" + le.LongName + "> " + action);
            }
            else if (func == MC_Constants.SymbolType.Linestyle)
            {
                if (action == "Update")
                {
                    for (int i = 0; i < mcd.MClinestylelist.Count; i++)
                    {
                        if (String.Compare(((MCsymbol)mcd.MClinestylelist[i]).name,
                                le.ShortName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (File.Exists(le.LongName))// Could have been deleted since
                            {
                                ((MCsymbol)mcd.MClinestylelist[i]).Update(le.LongName);
                                count++;
                            }
                            else// reset to active since selected
                                ((MCsymbol)mcd.MClinestylelist[i]).Deleted = false;
                        }
                    }
                }
                else if (action == "Add")
                {
                    MCsymbol em = MCsymbol.CreateMCsymbol(mcd.IsUndoRedo);
                    em.Update(le.LongName);
                    em.name = le.ShortName;
                    if (!em.Deleted)
                    {
                        count++;
                        mcd.AddUniqueSymbol(func, em);
                    }
                }
                this.dac.JobLogMng.WriteLine("<LIN " + le.ShortName + ":" + le.LongName + "> " + action);
            }
            return count;
        }

        public MCsymbol GetSymbol(int ix)
        {
            return mcd.GetSymbol(ix);
        }

        public MCsymbol GetLinestyle(int ix)
        {
            MCsymbol line = null;
            // Returns null for an index outside the list.
            if (ix < mcd.MClinestylelist.Count && ix > -1)
            {
                line = (MCsymbol)mcd.MClinestylelist[ix];
            }
            return line;
        }

        public int GetLinestyleIndexByName(string name)
        {
            return mcd.GetLinestyleIndexByName(name);
        }

        public string GetLinestyleName(int ix)
        {
            // Returns an empty string for an index outside the list.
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
