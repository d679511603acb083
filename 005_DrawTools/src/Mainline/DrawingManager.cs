/*
 * Runs DGS setup operations on the layer and point managers of a DrawAreaControl. These give
 * points square or zero symbol codes and layers, depending on whether BearingsAreSquare accepts
 * their connected lines. They also reset the origin setup point, delete join-any points and clean
 * lathe job layers. Each drawing operation except SetSquareCodesAndZeroCode first calls Start,
 * which caches the draw area's LayerMng, MCDMng and mcd in public fields, and Clear, Close and
 * Dispose null them again. The Dgs methods wrap their work in UndoRedoManager StartAndLock and
 * CommitAndUnlock, two of them only when no command is already active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JaltaRa;
using ControlBase.CaldeLin;
using CommonSettings;
using DrawTools.App;

namespace DrawTools.Mainline
{
    public class DrawingManager : IDisposable
    {
        private bool _disposed;
        private CurrentSettings _pgmset;
        private AppManager _app;

        /// <summary>
        /// Cached from the draw area by Start; SetSquareCodesAndZeroCode reads these without
        /// calling Start, so a caller must have run Start first.
        /// </summary>
        public LayerManager LayerMng;
        public MCDManager MCDMng;
        public File_MCD.MCD mcd;

        public DrawingManager()
        {
            Clear(true);
        }

        /// <summary>
        /// The cached managers start null here and stay so until an operation calls Start.
        /// </summary>
        public DrawingManager(AppManager app)
            : this()
        {
            Clear(true);
            _app = app;
            _pgmset = app.PgmSet;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Start(DrawAreaControl drawArea)
        {
            LayerMng = drawArea.LayerMng;
            MCDMng = drawArea.MCDMng;
            mcd = drawArea.MCDMng.GetMcd();
        }

        /// <summary>
        /// Close runs only on the first explicit dispose; _disposed is set either way, so later
        /// calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {

            if (!_disposed)
            {
                if (disposing)
                {
                    Close();
                }
            }
            _disposed = true;
        }

        public void Close()
        {
            Clear();
            _pgmset = null;
        }

        public void Clear()
        {
            Clear(false);
        }

        public int Count()
        {
            return 0;
        }

        /// <summary>
        /// Drops the cached managers; the flag is not read, and the next Start refills them from a
        /// draw area.
        /// </summary>
        public void Clear(bool create)
        {
            LayerMng = null;
            MCDMng = null;
            mcd = null;
        }

        public void SetSquareCodesAndResetZero(DrawAreaControl drawArea, bool updateAll)
        {
            Start(drawArea);
            string[] dgsCodes = File_MCD.MC_Constants.GetDGSSquareCodesAndZero();
            // One layer id per code; if the first or second is still 0 after the call,
            // SetSquareCodesAndZeroCode returns without changes.
            long[] layerIds = new long[dgsCodes.Length];
            drawArea.CreateGetNewLayerFromCode(dgsCodes, layerIds);
            SetSquareCodesAndZeroCode(dgsCodes, layerIds, updateAll);

            if (updateAll)
                MCDMng.ResetAllSymbolIds();
            else
                ResetSetupPointCodes(drawArea, false);
            ResetSetupPointCodes(drawArea, false);
        }

        /// <summary>
        /// codes and layerids need at least five entries: 0 and 2 select the H points, 1 and 3 the
        /// V points, and index 4 serves a point that is zero on both axes.
        /// </summary>
        public void SetSquareCodesAndZeroCode(string[] codes, long[] layerids, bool updateAll)
        {
            if (layerids[0] == 0 || layerids[1] == 0)
                return;

            // Maps each chosen point number to whether its lines are square; H points are added
            // first and ContainsKey keeps the first entry, so a point in both lists keeps its H
            // result.
            SortedList<uint, bool> entPoints = new SortedList<uint, bool>(64);
            SortedList pointsH = MCDMng.GetAllPoints(new string[] { codes[0], codes[2] });
            SortedList pointsV = MCDMng.GetAllPoints(new string[] { codes[1], codes[3] });
            ArrayList bearings = new ArrayList();
            double North = 0; double East = 0;

            foreach (uint pt in pointsH.Keys)
            {
                ArrayList entities = LayerMng.FindAllEntities(pt, typeof(DrawLine));
                if (entities != null && entities.Count > 0)
                {
                    bearings.Clear();
                    File_MCD.MCfilept pp = MCDMng.GetFilePoint(pt);
                    foreach (Entity entl in entities)
                    {
                        uint[] pts = entl.GetAllPointNos();
                        // Takes a line to have at least two point numbers; when the first is this
                        // point, the second is used.
                        uint pt2 = (pts[0] != pt) ? pts[0] : pts[1]; //The other point
                        File_MCD.MCfilept pt2p = MCDMng.GetFilePoint(pt2); //The other point
                        if (pt2p != null)
                        {
                            // The value polar writes into North for the offset from the far point
                            // to this one is what BearingsAreSquare tests; East is not used.
                            SurveyMaths.polar(pp.east - pt2p.east, pp.north - pt2p.north, ref North, ref East);
                            bearings.Add(North);
                        }
                    }
                    // A square H point is always kept as true; a non-square one only with
                    // updateAll or when it is zero on one axis but not both.
                    if (SurveyMaths.BearingsAreSquare(bearings))
                    {
                        if (!entPoints.ContainsKey(pt))
                            entPoints.Add(pt, true);
                    }
                    else if (updateAll || (pp.IsZeroPointAnyAxis() && !pp.IsZeroPoint()))
                    {
                        if (!entPoints.ContainsKey(pt))
                            entPoints.Add(pt, false);
                    }
                }
            }

            // A point on the V codes is always kept when not square, and when square only with
            // updateAll. As in the H loop, lines whose far point is missing add no bearing.
            foreach (uint pt in pointsV.Keys)
            {
                ArrayList entities = LayerMng.FindAllEntities(pt, typeof(DrawLine));
                if (entities != null && entities.Count > 0)
                {
                    bearings.Clear();
                    File_MCD.MCfilept pp = MCDMng.GetFilePoint(pt);
                    foreach (Entity entl in entities)
                    {
                        uint[] pts = entl.GetAllPointNos();
                        uint pt2 = (pts[0] != pt) ? pts[0] : pts[1];
                        File_MCD.MCfilept pt2p = MCDMng.GetFilePoint(pt2); //The other point
                        if (pt2p != null)
                        {
                            SurveyMaths.polar(pp.east - pt2p.east, pp.north - pt2p.north, ref North, ref East);
                            bearings.Add(North);
                        }
                    }
                    if (!SurveyMaths.BearingsAreSquare(bearings))
                    {
                        if (!entPoints.ContainsKey(pt))
                            entPoints.Add(pt, false);
                    }
                    else if (updateAll)
                    {
                        if (!entPoints.ContainsKey(pt))
                            entPoints.Add(pt, true);
                    }
                }
            }

            if (entPoints.Count > 0)
            {
                // Symbol pointers for all five codes, fetched only when some point was chosen.
                int[] ptrs = new int[5] { MCDMng.Add_Point_Symbol_To_Drawing(codes[0]), MCDMng.Add_Point_Symbol_To_Drawing(codes[1]),
                    MCDMng.Add_Point_Symbol_To_Drawing(codes[2]), MCDMng.Add_Point_Symbol_To_Drawing(codes[3]),
                    MCDMng.Add_Point_Symbol_To_Drawing(codes[4])};
                foreach (uint pt in entPoints.Keys)
                {
                    File_MCD.MCfilept pp = MCDMng.GetFilePoint(pt);
                    if (pp != null)
                    {
                        // Zero on both axes gives 4; zero on one axis gives 3 if square else 2;
                        // otherwise 1 if square else 0. For example a square point off both zero
                        // axes gets codes[1] and moves to layerids[1].
                        int index = 0;
                        if (pp.IsZeroPoint()) index = 4;
                        else if (pp.IsZeroPointAnyAxis()) index = entPoints[pt] ? 3 : 2;
                        else index = entPoints[pt] ? 1 : 0;
                        // Stores the fetched pointer plus one alongside the code.
                        pp.SetSymbol(codes[index], ptrs[index] + 1);
                        MCDMng.ChangeLayer(pt, layerids[index]);
                    }
                }
            }

            // Copies each point's circle value onto the matching vertex of every line; ix still
            // advances when a point is missing, so later vertices stay aligned.
            if (updateAll)
            {
                foreach (Entity ldl in LayerMng.GetAllLineEntities())
                {
                    uint[] pts = ldl.GetAllPointNos();
                    int ix = 0;
                    foreach (uint pt in pts)
                    {
                        File_MCD.MCfilept pp = MCDMng.GetFilePoint(pt);
                        if (pp != null)
                            ldl.SetSymbol(ix, pp.circle);
                        ix++;
                    }
                }
            }
        }

        /// <summary>
        /// With removeUnlinkedPoints, only points that lie on no line or arc and carry a join-any
        /// code are deleted.
        /// </summary>
        public void ResetSetupPoint(DrawAreaControl drawArea, bool clearOnly, bool removeUnlinkedPoints)
        {
            // Codes are reset before the deletion scan, so the scan sees the updated codes.
            Start(drawArea);
            SortedList dgsPointsToRemove = new SortedList(16);
            ResetSetupPointCodes(drawArea, clearOnly);

            if (removeUnlinkedPoints) //As in DELETE DGS
            {
                // A point is queued when it appears in this line and arc list and its code is a
                // DGS join-any code. Keying by ptno stops the same point being queued twice before
                // the single DeletePoints call.
                SortedList removable = MCDMng.GetLineArcPoints();
                foreach (uint pt in MCDMng.GetAllPoints().Keys)
                {
                    if (removable.ContainsKey(pt))
                    {
                        File_MCD.MCfilept pp = MCDMng.GetFilePoint(pt);
                        if (pp != null)
                        {
                            if (File_MCD.MC_Constants.IsDGSJoinAnyCode(pp.code))
                            {
                                if (!dgsPointsToRemove.ContainsKey(pp.ptno))
                                {
                                    dgsPointsToRemove.Add(pp.ptno, true);
                                }
                            }
                        }
                    }
                }
                MCDMng.DeletePoints(dgsPointsToRemove);
            }
        }

        public void ResetSetupPointCodes(DrawAreaControl drawArea, bool ClearOnly)
        {
            Start(drawArea);
            string codeMatch = File_MCD.MC_Constants.DGS_CODE_ZERO_POINT;
            // Runs even with ClearOnly; everything after it is skipped in that case.
            ArrayList pointsToReject = MCDMng.ResetDGSZeroPointSymbols(drawArea.DgsMng.IsDrawActive);
            if (!ClearOnly)
            {
                MCDMng.GetMcd().Dump("START.ResetSetupPointCodes");
                // A result of 0 means no point at the origin, so a new zero-point symbol is added
                // there and ptnumber receives its number by ref; otherwise the existing point is
                // updated.
                uint ptnumber = MCDMng.FindMCPoint(0, 0);
                if (ptnumber == 0)
                    drawArea.ResetPointSymbolAddNew(codeMatch, new PointD(0, 0), ref ptnumber);
                else
                    drawArea.ResetPointSymbolUpdate(codeMatch, ptnumber);

                if (pointsToReject.Count > 0)
                {
                    long layerid = drawArea.CreateGetNewLayerFromCode(File_MCD.MC_Constants.DGS_CODE_JOIN_ANY);
                    foreach (uint pt in pointsToReject)
                    {
                        // Rejected points move to the join-any layer, except the zero point
                        // itself, which is not moved.
                        if (pt != ptnumber)
                            MCDMng.ChangeLayer(pt, layerid);
                    }
                }
                MCDMng.GetMcd().Dump("END.ResetSetupPointCodes");
            }
        }

        public void DgsResetReferenceLine(DrawAreaControl drawArea)
        {
            Start(drawArea);
            // Inside an active command the reset joins that command's undo step; otherwise it gets
            // its own locked step and is committed.
            if (UndoRedoManager.IsCommandActive)
            {
                drawArea.ResetReferenceLine(0, 0);
            }
            else
            {
                using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Create.Lathe.Center.Line"))
                {
                    drawArea.ResetReferenceLine(0, 0);
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }
            }
        }

        public void DgsResetSetupPoint(DrawAreaControl drawArea)
        {
            Start(drawArea);
            if (UndoRedoManager.IsCommandActive)
            {
                ResetSetupPointCodes(drawArea, false);
            }
            else
            {
                using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Reset.Setup.Point"))
                {
                    ResetSetupPointCodes(drawArea, false);
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    // After its own step commits, recent undo history is cleared too; this does
                    // not happen inside an active command.
                    UndoRedoManager.ClearRecentHistory();

                }
            }
        }

        public void DgsCentreAndResetLayers(DrawAreaControl drawArea)
        {
            Start(drawArea);
            // Always opens its own undo step, with no check for an active command.
            using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Centre.Job.And.Reset.Layers"))
            {
                LayerMng.SetCurrentLayer("BASE", true);
                MCDMng.ChangeAllNonDGSEntitiesToLayer("BASE");
                UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
            }
        }

        public void DgsJobCleanUpLayers(DrawAreaControl drawArea, DGSGeneralSettings dgs, bool removeNorthGeometry)
        {
            Start(drawArea);
            using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Clean.DGS.Layers"))
            {
                try
                {
                    // Duplicates are removed for every job; the rest runs only for lathe jobs.
                    drawArea.MCDMng.RemoveDuplicateLinesArcs(null);
                    MCDMng.RemoveDuplicatePoints(null);

                    if (dgs.IsDGSLathe)
                    {
                        drawArea.ClearCenterLineLayer();
                        if (removeNorthGeometry)
                        {
                            // Order matters: string layers are exploded before point use is
                            // gathered. The used set is fixed before entities above the zero line
                            // and unused DGS points are removed, and deleted entities are purged
                            // last.
                            LayerMng.ExplodeAllStringLayers();
                            SortedList IsUsed = LayerMng.GetPointNosUsedByOtherEntities();
                            SortedList TBRPoints = MCDMng.RemoveDGSLatheEntitiesAboveZeroLine(LayerMng, IsUsed);
                            MCDMng.RemoveDGSPointsNotInUse(LayerMng, IsUsed);
                            LayerMng.RemoveEntitiesByPointNo(TBRPoints);
                            MCDMng.RemoveDeletedEntities(LayerMng, true);
                        }
                        drawArea.ResetReferenceLine(0, 0);
                        LayerMng.UnSelectAll();
                    }
                }
                finally
                {
                    // Commits and unlocks even when a step throws; the Dump below then does not
                    // run, because the exception leaves the using block.
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                }
                drawArea.MCDMng.GetMcd().Dump("END.DgsJobCleanUpLayers");
            }
        }
    }
}
