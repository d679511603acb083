/*
 * Rebuilds what the drawing shows from the job's data: the contour and triangle layers of each
 * terrain surface, and the ordinary display layers built from the job's data layers. It also runs
 * the terrain triangulation, the volume and cut/fill report, the checks made before saving, and
 * the TRI, DXF and SVG exports. All of these methods work on the same job data (mcd and MCDMng)
 * and the same layer manager (LayerMng). Every change to the drawing is wrapped in an
 * UndoRedoManager.StartAndLock / CommitAndUnlock pair around DrawingLock and DrawingUnLock.
 * CommandVolume relies on CommandTerrainUpdate to rebuild the triangles before it reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

using ControlBase.CaldeLin;
using ControlManager;
using ControlManager.FindReplace;
using DrawTools.App;

using Base.Commands;
using Base.Interfaces;
using Base.Iterators;
using Base.Events;
using Base.Messages;

using PostBack;
using WaitMessageReporter;

using CommonSettings;
using CommonSettings.Files;

using Helper;
using ResourcesBase;

using JaltaRa;

using File_MCD;
using File_MCD.DGScontours;
using File_MCD.SVG;

using ControlManager.ControlGripper;
using ControlManager.ControlGuideLine;
using ControlManager.ControlTool;
using File_MCD.Layer;

namespace DrawTools
{
  public partial class DrawAreaControl : System.IDisposable
  {
    /// <summary>
    /// For each in-use surface, drops and recreates three system layers named from a prefix plus
    /// the surface name (_MMIN_, _MMAJ_, _MTRI_), then builds the surface's contours into them
    /// through a new TriMng. When the DXF plot settings ask for a merged surface, the merged
    /// contours are built after the loop.
    /// </summary>
    public void ReBuildContourDisplayEntities(SmoothContours sc, DXFManager dxf, bool displayContours, bool displayTriangles)
    {
      // Returns only when there is neither surface data nor a DXF target; with a DXF manager the
      // loop still runs.
      if (!mcd.IsSurfaceDataAvailable && dxf == null)
        return;
      // The previous TriMng is finalised before it is replaced. After the loop the field holds the
      // TriMng of the last in-use surface, or null if no surface was in use.
      if (_CurrentTriangle != null)
        _CurrentTriangle.Final();
      _CurrentTriangle = null;
      // When merging is requested, each surface is built with a null DXF target, so only the
      // merged result from CommandMergeSurfaces goes to the DXF.
      bool flag = dxf != null && dxf.PlotSettings.PlotMergeSurface;
      Layer layer1 = null;
      Layer layer2 = null;
      Layer layer3 = null;
      foreach (MCSurface mcSurface in mcd.SurfaceData.SurfacesData)
      {
        if (mcSurface.InUse)
        {
          // The old layers of this surface are deleted before new ones are created, so each
          // rebuild starts from fresh layers.
          LayerMng.TheSystemLayers.DeleteLayer("_MMIN_" + mcSurface.Name);
          LayerMng.TheSystemLayers.DeleteLayer("_MMAJ_" + mcSurface.Name);
          LayerMng.TheSystemLayers.DeleteLayer("_MTRI_" + mcSurface.Name);
          layer1 = LayerMng.TheSystemLayers.CreateNewSurfaceLayer("_MMIN_", mcSurface);
          layer2 = LayerMng.TheSystemLayers.CreateNewSurfaceLayer("_MMAJ_", mcSurface);
          layer3 = LayerMng.TheSystemLayers.CreateNewSurfaceLayer("_MTRI_", mcSurface);
          _CurrentTriangle = new TriMng(this, layer1, layer2, layer3, mcSurface);
          // Only the minor and major contour layers are marked smooth; the triangle layer is not.
          layer1.LayerSmooth = true;
          layer2.LayerSmooth = true;
          _CurrentTriangle.BuildContoursDisplay(mcSurface.Name, sc, flag ? null : dxf, mcSurface.GetTriangleEdgeVertexList(), mcSurface.GetTriangleBoundaryPoints());
          // With no DXF target, the smoothing object is given the major-contour layer.
          if (sc != null && dxf == null)
            sc.PolyContour(null, layer2);
          // Both visibility and plotting need the caller's switch and the surface's own flag. For
          // example, displayContours true with DrawContours false hides both contour layers.
          layer1.IsVisible = layer1.MCPlot = displayContours && mcSurface.DrawContours;
          layer2.IsVisible = layer2.MCPlot = displayContours && mcSurface.DrawContours;
          layer3.IsVisible = layer3.MCPlot = displayTriangles && mcSurface.DrawTriangles;
        }
      }
      // The merge and the visibility restore run only for DXF output.
      if (dxf == null)
        return;
      if (flag)
      {
        // sc is dereferenced here, so a merge request needs a non-null SmoothContours.
        sc.Reset();
        CommandMergeSurfaces(sc, dxf.PlotSettings.SurfaceToMerge, dxf);
      }
      LayerMng.SystemLayerSurfacesRestoreVisible();
    }

    /// <summary>
    /// Both wrappers forward to mcd with the second argument fixed to true.
    /// </summary>
    public int FindAllTriangles(uint[] ptnos) => mcd.FindAllTriangles(ptnos, true);

    public bool RemoveTriangle(uint[] ptnos) => mcd.RemoveTriangle(ptnos, true);

    /// <summary>
    /// Merges the surface named designName into the natural surface and draws the result on the
    /// natural surface's layers. If either surface is missing, it writes a Found/Missing line to
    /// the job log instead.
    /// </summary>
    public void CommandMergeSurfaces(SmoothContours sc, string designName, DXFManager dxf)
    {
      MCSurface natsurface = null;
      MCSurface insurface = null;
      string naturalSurface = App.PgmSet.GetGeneralSettings.NATURAL_SURFACE;
      foreach (MCSurface mcSurface in mcd.SurfaceData.SurfacesData)
      {
        if (mcSurface.InUse)
        {
          // The natural surface is tested first. If designName equals the natural name, that
          // surface becomes natsurface, insurface stays null, and the missing message is logged.
          if (string.Compare(mcSurface.Name, naturalSurface, StringComparison.OrdinalIgnoreCase) == 0)
            natsurface = mcSurface;
          else if (insurface == null && string.Compare(mcSurface.Name, designName, StringComparison.OrdinalIgnoreCase) == 0)
            insurface = mcSurface;
        }
      }
      if (insurface != null && natsurface != null)
      {
        // The natural surface's three layers are found by the NaturalSurfaceName setting and are
        // expected to exist already, as created by ReBuildContourDisplayEntities.
        Layer layerByName1 = LayerMng.TheSystemLayers[LayerMng.GetSystemLayerIndex("_MMIN_" + App.PgmSet.GetGeneralSettings.NaturalSurfaceName)];
        Layer layerByName2 = LayerMng.TheSystemLayers[LayerMng.GetSystemLayerIndex("_MMAJ_" + App.PgmSet.GetGeneralSettings.NaturalSurfaceName)];
        Layer layerByName3 = LayerMng.TheSystemLayers[LayerMng.GetSystemLayerIndex("_MTRI_" + App.PgmSet.GetGeneralSettings.NaturalSurfaceName)];
        // The old linework and text are cleared so the merged contours replace them instead of
        // overlaying them.
        layerByName1.GraphicEntities.DeleteLineWorkAndText(false);
        layerByName2.GraphicEntities.DeleteLineWorkAndText(false);
        layerByName3.GraphicEntities.DeleteLineWorkAndText(false);
        TriMng triMng = new TriMng(this, layerByName1, layerByName2, layerByName3, natsurface);
        // Earlier merge or temporary triangles are cleared so they do not mix with this merge.
        mcd.ClearMergeOrTempTriangles();
        triMng.MergeSurfaces(natsurface, insurface, false, SurfaceMergeTypes.Real);
        mcd.SurfaceMng.MergeBoundaries(natsurface, insurface);
        // Unlike the per-surface build, the triangle lists come from mcd.SurfaceMng, which holds
        // the merged result.
        triMng.BuildContoursDisplay(designName, sc, dxf, mcd.SurfaceMng.GetTriangleEdgeVertexList(), mcd.SurfaceMng.GetTriangleBoundaryPoints());
      }
      else
      {
        string str1 = ResourcesBase.PDN_Resources.GetString("mc.Names.Found");
        string str2 = ResourcesBase.PDN_Resources.GetString("mc.Names.Missing");
        // Reports each name with its state. For example, natural found and design missing gives
        // "<msg> <natural> found ,<design> missing".
        string str3 = ResourcesBase.PDN_Resources.GetString("Surface.Merge.BadResults.100") + " " + App.PgmSet.GetGeneralSettings.NaturalSurfaceName + " " + (natsurface != null ? str1 : str2) + " ," + designName + " " + (insurface != null ? str1 : str2);
        JobLogMng.WriteLine(str3);
      }
    }

    /// <summary>
    /// Runs a full terrain update inside one undo transaction. It passes no surface name, so no job
    /// surface is updated, and it skips the duplicate check and long-edge deletion.
    /// </summary>
    public void CommandTerrainUpdate()
    {
      bool redrawnow = true;
      int start = 0;
      using (UndoRedoManager.StartAndLock(DrawingLock(), "Terrain.Update"))
      {
        start = CommandTerrainUpdate(null, null, false, false, false, 0.0, ref redrawnow, false);
        UndoRedoManager.CommitAndUnlock(DrawingUnLock());
      }
      // A redraw happens only if the update counted at least one result and a breakline failure
      // did not clear redrawnow.
      if (start <= 0 || !redrawnow)
        return;
      CommandRebuildNow();
      ViewRefresh();
    }

    /// <summary>
    /// Triangulates the job and returns a count: the value of App.ShowAndLog for a non-empty
    /// point-list message, plus one when the TriMng ends with no messages. redrawnow is set false
    /// only when breaklines fail.
    /// </summary>
    public int CommandTerrainUpdate(
      string surface,
      string pointSelectionName,
      bool allPoints,
      bool checkDuplicates,
      bool deleteLongEdgeTriangles,
      double edgeLength,
      ref bool redrawnow,
      bool resetDeleted)
    {
      int start = 0;
      MCDMng.GetJobSurfacesReadOnly();
      // Only when a surface is named are that job surface's settings first updated from the point
      // selection.
      if (!string.IsNullOrEmpty(surface))
        MCDMng.UpdateJobSurface(surface, pointSelectionName, true, false, allPoints, resetDeleted, App.PgmSet.GetReleaseSettings.IsDemo());
      TriMng triangle = new TriMng(this, 1.0, 5.0, true, true);
      SaveCursor();
      // Existing triangles are cleared before triangulating, so a failed build leaves none.
      MCDMng.ClearTriangles();
      string points = CreateTrianglePointList();
      if (!string.IsNullOrEmpty(points))
        start += App.ShowAndLog(points);
      bool flag = false;
      // When duplicate points are found, triangulation is skipped. Instead a _DupPnt report is
      // written next to the document and opened.
      if (checkDuplicates)
        flag = triangle.Duplicates();
      if (flag)
      {
        PrintBase printBase = new PrintBase();
        if (printBase.OpenDocument(Utility.GetCurrentPathFromDocMngFileName(this), "_DupPnt"))
        {
          printBase.PrintDuplicatePoints(triangle.GetDuplicates());
          printBase.OpenPrintFile();
        }
      }
      else
      {
        int arrayIndex = 0;
        // On failure, BuildBreakLinesJob leaves in arrayIndex the value shown in the message. The
        // selected coordinates then go to a _CrossBrk report.
        if (!triangle.BuildBreakLinesJob(ref arrayIndex))
        {
          Base.MessageBox.Show(string.Format(ResourcesBase.PDN_Resources.GetString("mc.Error.Breaklines.Text"), arrayIndex));
          PrintCoords printCoords = new PrintCoords();
          if (printCoords.OpenDocument(Utility.GetCurrentPathFromDocMngFileName(this), "_CrossBrk"))
          {
            printCoords.PrintSelected(false, App.PgmSet, LayerMng, MCDMng);
            printCoords.OpenPrintFile();
          }
          redrawnow = false;
        }
        else
        {
          // The result -3 (cancelled) also clears triangles. The result -2 shows an error using
          // arrayIndex. The result 1 runs Pathway and the optional long-edge deletion. Any other
          // value does nothing more.
          switch (triangle.BuildContours())
          {
            case -3:
              Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Error.Triangle.Cancel.Text"));
              MCDMng.ClearTriangles();
              break;
            case -2:
              Base.MessageBox.Show(string.Format(ResourcesBase.PDN_Resources.GetString("mc.Error.Triangles.Text"), arrayIndex));
              break;
            case 1:
              // Long edges are deleted only if Pathway(true) succeeds, the caller asked for it,
              // and edgeLength is not zero by SurveyMaths.iszero. The parameterless overload never
              // reaches this, so its null surface is not used here.
              if (triangle.Pathway(true) && deleteLongEdgeTriangles && !SurveyMaths.iszero(edgeLength))
              {
                triangle.DeleteLongEdgeTriangles(surface, edgeLength);
                break;
              }
              break;
          }
        }
      }
      // Any collected triangle messages are shown; only a message-free run adds one to the count.
      if (triangle.TriangleMessages.Length > 0)
        Base.MessageBox.Show(triangle.TriangleMessages.ToString());
      else
        ++start;
      // Final and PostBackMng.Clear run on every path, including the duplicate and breakline
      // failure paths.
      triangle.Final();
      PostBackMng.Clear();
      return start;
    }

    /// <summary>
    /// Returns true, after showing a message, when the school menu setting is on; callers then
    /// stop.
    /// </summary>
    public bool IsStudentCheck()
    {
      if (!App.PgmSet.GetGeneralSettings.SchoolMenu)
        return false;
      Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Student.Only.Text"));
      return true;
    }

    /// <summary>
    /// Checks are made in order. The school menu always allows saving. An invalid key, a key that
    /// forbids saving, or an expired key refuses. Demo or unregistered use allows at most 100
    /// points (100 saves, 101 is refused). Otherwise IsKeyRego, already true here, is returned.
    /// </summary>
    public bool IsSaveOkCheck()
    {
      if (App.PgmSet.GetGeneralSettings.SchoolMenu)
        return true;
      if (!ProfileMng.IsKeyValid)
      {
        Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Demo.01.Text"));
        return false;
      }
      if (!ProfileMng.IsKeySaveAllowed || ProfileMng.IsKeyExpired)
      {
        Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Demo.01.Text"));
        return false;
      }
      if (App.PgmSet.GetReleaseSettings.IsDemo() || !ProfileMng.IsKeyRego)
      {
        if (MCDMng.GetAllPoints(false).Count <= 100)
          return true;
        Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Demo.02.Text"));
        return false;
      }
      return ProfileMng.IsKeyRego;
    }

    public void CommandTerrainCreate()
    {
      if (IsStudentCheck())
        return;
      // Starts tool 38 unless the school-menu check blocks it.
      ToolStart(38);
    }

    public void CommandTerrainSettings() => ToolStartModalToolWithForm("TerrainSettings", 72);

    /// <summary>
    /// Pairs the natural surface with the first other in-use surface. For the calculation, the
    /// natural surface borrows that surface's boundary and the terrain is rebuilt. A volume block
    /// is reported for each surface, then a cut/fill block for the pair. The lines are shown in a
    /// modal tool, then the boundary is restored and the terrain rebuilt again.
    /// </summary>
    public void CommandVolume()
    {
      SaveCursor();
      string insurfaceboundarydata = "";
      bool insurfaceboundary = false;
      ArrayList arrayList = new ArrayList();
      TriMng triMng = null;
      MCSurface mcSurface1 = null;
      MCSurface insurface = null;
      string naturalSurface = App.PgmSet.GetGeneralSettings.NATURAL_SURFACE;
      foreach (MCSurface mcSurface2 in mcd.SurfaceData.SurfacesData)
      {
        if (mcSurface2.InUse)
        {
          if (string.Equals(mcSurface2.Name, naturalSurface, StringComparison.InvariantCultureIgnoreCase))
            mcSurface1 = mcSurface2;
          else if (insurface == null)
            insurface = mcSurface2;
        }
        // The loop stops once both are found, so the second surface is the first in-use
        // non-natural surface in list order.
        if (insurface != null && mcSurface1 != null)
          break;
      }
      if (insurface != null && mcSurface1 != null)
      {
        // The natural surface's own boundary is saved for restoring at the end. Until then it uses
        // the second surface's boundary during the rebuild below.
        insurfaceboundarydata = mcSurface1.BoundaryData;
        insurfaceboundary = mcSurface1.BoundaryFlag;
        mcSurface1.BoundaryFlag = insurface.BoundaryFlag;
        mcSurface1.BoundaryData = insurface.BoundaryData;
      }
      // The parameterless update opens its own undo transaction and may redraw.
      CommandTerrainUpdate();
      foreach (MCSurface mcSurface3 in mcd.SurfaceData.SurfacesData)
      {
        // Only the chosen surfaces are reported; if only one was found, only that one appears.
        if (mcSurface3.InUse && (insurface != null && mcSurface3.Name == insurface.Name || mcSurface1 != null && mcSurface3.Name == mcSurface1.Name))
        {
          TriMng triMng1 = new TriMng(this, null, null, null, mcSurface3);
          // VolumeCalc01 fills up to five lines; null or empty entries are skipped.
          string[] strArray = new string[5];
          string str = mcSurface3.SelectionData;
          // Each label is the selection data or the "all" text, with " ~~~ " after the natural
          // surface and its boundary appended when one is set.
          if (mcSurface3.AllData)
            str = ResourcesBase.PDN_Resources.GetString("mc.Volume.Message.All.Text");
          if (string.Compare(mcSurface3.Name, naturalSurface, StringComparison.OrdinalIgnoreCase) == 0)
            str += " ~~~ ";
          if (mcSurface3.IsBoundarySet())
            str = str + " Bound by: " + mcSurface3.BoundaryData;
          // The current surface triangle manager is set before each calculation and reset after
          // it.
          MCDMng.SetCurrentSurfaceTriangleMng(mcSurface3.GetTriangleBoundaryPointManager());
          triMng1.VolumeCalc01(mcSurface3.GetTriangleEdgeVertexList(), strArray, mcSurface3.Name, str);
          for (int index = 0; index < strArray.Length; ++index)
          {
            if (!string.IsNullOrEmpty(strArray[index]))
              arrayList.Add((object) strArray[index]);
          }
          arrayList.Add((object) " ");
          MCDMng.ResetCurrentSurfaceTriangleMng();
        }
      }
      // The list is empty only when no surface matched, since each reported surface adds at least
      // a blank line.
      if (arrayList.Count == 0)
      {
        arrayList.Add((object) ResourcesBase.PDN_Resources.GetString("mc.Volume.No.Surface.Available"));
      }
      else
      {
        if (insurface != null && mcSurface1 != null)
        {
          // Builds the "ns" and "ds" paths and their merge path, whose lines are added as
          // post-back guide entities. The surfaces are then merged in calculation mode. Report
          // order: cut/fill lines, then merge path results, then merge results, each block ended
          // by a blank line.
          triMng = new TriMng(this, null, null, null, mcSurface1);
          triMng.CreatePath(mcSurface1, "ns");
          triMng.CreatePath(insurface, "ds");
          triMng.CreateMergePath();
          string[] mergeResults = triMng.GetMergeResults();
          GuideMng.AddPostBackGuideEntities(triMng.GetMergePathLines());
          mcd.ClearMergeOrTempTriangles();
          string[] strArray1 = triMng.MergeSurfaces(mcSurface1, insurface, true, SurfaceMergeTypes.Calculation);
          string[] strArray2 = triMng.VolumeCalcCutFill();
          for (int index = 0; index < strArray2.Length; ++index)
          {
            if (!string.IsNullOrEmpty(strArray2[index]))
              arrayList.Add((object) strArray2[index]);
          }
          arrayList.Add((object) " ");
          if (mergeResults != null)
          {
            for (int index = 0; index < mergeResults.Length; ++index)
            {
              if (!string.IsNullOrEmpty(mergeResults[index]))
                arrayList.Add((object) mergeResults[index]);
            }
            arrayList.Add((object) " ");
          }
          if (strArray1 != null)
          {
            for (int index = 0; index < strArray1.Length; ++index)
            {
              if (!string.IsNullOrEmpty(strArray1[index]))
                arrayList.Add((object) strArray1[index]);
            }
            arrayList.Add((object) " ");
          }
        }
        else
          arrayList.Add((object) ResourcesBase.PDN_Resources.GetString("mc.Volume.No.CutFill.Surface.Available"));
      }
      // The collected lines become ModalToolData, are logged, and are shown through the
      // "About.Volume" modal tool.
      ModalToolData = new string[arrayList.Count];
      for (int index = 0; index < arrayList.Count; ++index)
        ModalToolData[index] = (string) arrayList[index];
      ToolMng.AddToolEx(new ToolModal(App, "About.Volume", 62));
      JobLogMng.WriteLines(ModalToolData);
      ReDrawAll();
      ToolStart("ModalToolData");
      ToolResetAllStdTools("Messages");
      ReDrawAll();
      ViewRefresh();
      // The natural surface gets back its own boundary, and the final update rebuilds its
      // triangles with it.
      if (insurface != null && mcSurface1 != null)
      {
        mcSurface1.BoundaryFlag = insurfaceboundary;
        mcSurface1.BoundaryData = insurfaceboundarydata;
      }

      CommandTerrainUpdate();
    }

    /// <summary>
    /// Returns true when UpdateInPlace reports at least one change; a status note is shown when
    /// more than one changed.
    /// </summary>
    public bool CommandMoveBackFront(bool front)
    {
      int num = LayerMng.UpdateInPlace(this, front);
      ViewRefresh();
      if (num > 1)
        StatusMessage("mc.Note.Back.Front");
      return num > 0;
    }

    /// <summary>
    /// Rebuilds the display layers from mcd.MClayerlist, adding lines, arcs, images, text and
    /// points, and counting entity IDs to detect duplicates. Returns the highest point number seen,
    /// starting from last. For example, last 50 with points 12 and 80 returns 80.
    /// </summary>
    public uint ReBuildDisplayEntities(uint last, string fileName, bool UpdateNow, bool runAudit, bool buildConsole)
    {
      bool flag1 = true;
      // Remembers whether the document was dirty (true with no DocMng). A clean document is set
      // clean again at the end, so the rebuild alone does not mark it changed.
      if (DocMng != null)
        flag1 = DocMng.Dirty;
      // & on two bools evaluates both sides and gives the same result as &&.
      if (UndoRedoManager.IsCommandActive & runAudit)
        JobLogMng.WriteLine(MCDMng.AuditJobWorker(App.IsDGSMeltaDexOnly));
      bool haschanged = false;
      Dictionary<long, CommonSettings.Annotation.LinkedPair> toFix = new Dictionary<long, CommonSettings.Annotation.LinkedPair>(128);
      DGSAlignment mDGSAlignment = null;
      uint num = last;
      SortedList<long, int> ids = new SortedList<long, int>();
      // The keys are copied first, and each is checked again before use, so a key no longer in the
      // list is skipped.
      long[] numArray = new long[mcd.MClayerlist.Count];
      mcd.MClayerlist.Keys.CopyTo(numArray, 0);
      for (long index = 0; index < numArray.Length; ++index)
      {
        MClayer mClayer = null;
        if (mcd.MClayerlist.ContainsKey(numArray[index]))
          mClayer = mcd.MClayerlist[numArray[index]];
        // Console layers are built only when buildConsole is set.
        if (mClayer != null && (buildConsole || !mClayer.IsConsoleLayer))
        {
          bool isCurrentLayer = CurrentLayerString == mClayer.name;
          Layer layer = null;
          // During an active command with UpdateNow, a layer is built only if AuditLayer accepts
          // it, which may also set haschanged. Otherwise every layer is built.
          if (!(UndoRedoManager.IsCommandActive & UpdateNow) || mClayer.AuditLayer(ref haschanged))
          {
            if (!LayerMng.IsLayer(mClayer.ID, mClayer.name))
              layer = LayerMng.CreateLayer(mClayer);
            else
              layer = LayerMng.GetLayerByName(mClayer.name);
          }
          if (layer != null)
          {
            foreach (MCline line in mClayer.lines)
            {
              // Each added entity's ID is counted for the duplicate-ID check at the end.
              layer.AddEntityToEnd(LayerMng.CreateLine(line, mClayer.system), mClayer.ltype);
              SetIdData(ids, line.ID, false);
            }
            foreach (MCarc arc in mClayer.arcs)
            {
              layer.AddEntityToEnd(LayerMng.CreateArc(arc), mClayer.ltype);
              SetIdData(ids, arc.ID, false);
            }
            // Text and images are added to the layer by this call. Annotation IDs needing repair
            // are gathered in toFix, and only the text IDs are counted here.
            LayerMng.AddImagesAndText(mClayer, layer, fileName, toFix, UpdateNow, mDGSAlignment, DcmMng);
            foreach (MCtext text in mClayer.texts)
              SetIdData(ids, text.ID, false);
            foreach (MCpoint pt in mClayer.points)
            {
              // A point is created visible when its layer is visible or is the current layer.
              Entity entity = LayerMng.CreatePoint(pt.ID, pt.ptno, layer.IsVisible || isCurrentLayer);
              if (num < pt.ptno)
                num = pt.ptno;
              // On internal layers, only annotation-layer points are added, unlocked. Points not
              // added are not counted for duplicates.
              if (!layer.IsInternalLayer() || layer.LayerAnnotation)
              {
                if (layer.LayerAnnotation)
                  entity.Locked = false;
                layer.AddEntityToEnd(entity);
                SetIdData(ids, pt.ID, false);
              }
            }
            // Entities are sorted after all are added; auditing happens only on UpdateNow.
            layer.SortEntities();
            if (UpdateNow)
              layer.AuditEntities();
          }
        }
      }
      LayerMng.TheLayers.SetInternalLayerAttributesFromParent();
      LayerMng.Dump();
      if (UndoRedoManager.IsCommandActive & UpdateNow)
      {
        MCDMng.ResetParentLayerNameAndID(LayerMng);
        MCDMng.ResetPointSelectionLayerID(LayerMng);
        // If any layer audit changed attributes, the user may reset them on both the display
        // layers and the job data.
        if (haschanged && Base.MessageBox.AskYesNo(ResourcesBase.PDN_Resources.GetString("error.Layer.Attributes.Text.01") + "\n\n" + ResourcesBase.PDN_Resources.GetString("error.Layer.Attributes.Text.02")))
        {
          LayerMng.ResetLayerAttributes();
          mcd.ResetLayerAttributes();
        }
      }
      // The current layer is set again by name because the layers may have been recreated.
      LayerMng.TheLayers.SetCurrentLayer(CurrentLayerString);
      if (toFix.Count > 0)
      {
        LayerMng.TheLayers.ResetAnnotationIDs(toFix);
        toFix.Clear();
      }
      if (UndoRedoManager.IsCommandActive)
        LayerMng.CreateDefaultLayer();
      LayerMng.SetPenThickness(DcmMng.PaperScale, true, IsDgs);
      ResetGuideEntities();
      if (!DcmMng.IsDGS)
        NameMng.ResetCurrentJobSummary(MCDMng);
      if (!flag1)
        LayerMng.SetDirty(false);
      if (UpdateNow)
        PostCommandDelay("LogCurrentJob");
      // Checks the gathered ID counts; when duplicates exist and the user agrees, a job audit is
      // queued.
      if (SetIdData(ids, 0L, true))
        PostCommand("Audit.Current.Job", true);
      return num;
    }

    /// <summary>
    /// Has two modes. With stop false, it adds one to idIn's count. With stop true, idIn is
    /// ignored, IDs seen more than once are counted, and the user's answer is returned. For
    /// example, IDs 5, 7, 5 give {5:2, 7:1}, so 1 duplicate. Returns false when there are no
    /// duplicates.
    /// </summary>
    private bool SetIdData(SortedList<long, int> ids, long idIn, bool stop)
    {
      if (!stop)
      {
        if (ids.ContainsKey(idIn))
          ++ids[idIn];
        else
          ids.Add(idIn, 1);
      }
      if (stop)
      {
        int num = 0;
        foreach (long key in ids.Keys)
        {
          if (ids[key] > 1)
            ++num;
        }
        if (num > 0)
          return Base.MessageBox.AskYesNo(ResourcesBase.PDN_Resources.GetString("error.duplicate.id.text.01") + "\n\n" + ResourcesBase.PDN_Resources.GetString("error.duplicate.id.text.02") + " " + num.ToString());
      }
      return false;
    }

    public void AuditJob()
    {
      // Runs the rebuild as one undo transaction named Audit.Job.
      using (UndoRedoManager.StartAndLock(DrawingLock(), "Audit.Job"))
      {
        CommandRebuildNow();
        UndoRedoManager.CommitAndUnlock(DrawingUnLock());
      }
    }

    /// <summary>
    /// Audits the system and normal layers, then sets the next free IDs to one past the last layer
    /// and entity IDs found (for example, last entity 999 gives next 1000). A full reassignment
    /// follows only when layer or entity IDs were reported lost.
    /// </summary>
    private void AuditJobWorker(bool isTouchMeltaDexDGS)
    {
      string ErrorMsg = "";
      bool lostLojIds = false;
      bool lostEID = false;
      uint maxEntityID = 0;
      int num = 0;
      JobLogMng.WriteLine(MCDMng.AuditSystemLayers());
      MCDMng.AuditNormalLayers(isTouchMeltaDexDGS);
      long lastLayerId = MCDMng.GetLastLayerID(ref lostLojIds);
      long lastEntityId = MCDMng.GetLastEntityID(ErrorMsg, ref lostEID, ref maxEntityID, ref num);
      MCDMng.ResetIDs(lastEntityId + 1L, lastLayerId + 1L);
      if (!(lostLojIds | lostEID))
        return;
      MCDMng.ResetAllIDs(lostLojIds);
    }

    /// <summary>
    /// Returns true only for a dirty document where the user answers Yes and IsSaveOkCheck passes.
    /// A Yes refused by that check asks again. No clears the dirty flag, and Cancel sets cancel;
    /// both return false.
    /// </summary>
    public bool SaveButCheckFirst(ref bool cancel)
    {
      cancel = false;
      if (DocMng.Dirty)
      {
        while (true)
        {
          MessageResult messageResult = (MessageResult) Base.MessageBox.AskYesNoCancel(ResourcesBase.PDN_Resources.GetString("mc.Save.Changes"));
          if (messageResult == MessageResult.Cancel)
          {
            cancel = true;
            return false;
          }
          if (messageResult == MessageResult.No)
          {
            DocMng.Dirty = false;
            return false;
          }
          if (messageResult == MessageResult.Yes && IsSaveOkCheck())
            return true;
        }
      }
      return false;
    }

    public void SaveFile_TRI(SerializationEventArgs e)
    {
      // Preparing the stream, saving triangles and finalising must happen in this order.
      mcd.PrepareFileStream(e);
      mcd.SaveTriangles(App.PgmSet);
      mcd.SaveFinal();
    }

    /// <summary>
    /// For DGS documents the job is audited and rebuilt before export. The drawing stays locked
    /// while a DXF-mode DrawControlManager with the current plot settings writes the file.
    /// Afterwards surface display, console and status are restored.
    /// </summary>
    public void SaveFile_DXF(SerializationEventArgs e)
    {
      if (DcmMng.IsDGS)
        AuditJobPriorToSave();
      DrawingLock();
      if (DcmMng.IsDGS)
        RebuildWorker(false, false, true, true);
      using (DrawControlManager drawControlManager = new DrawControlManager(App, Owner))
      {
        drawControlManager.DXFOutput = true;
        drawControlManager.CurrentPlot = new CurrentSettingsPlot(App.PgmSet.GetPlotSettings);
        using (DXFManager dxfManager = new DXFManager(this, drawControlManager))
        {
          dxfManager.SaveAsDXF(e, DcmMng.IsDGS);
          dxfManager.Close();
        }
      }
      DrawingUnLock();
      CommandRebuildSurfaceDisplayEntities();
      StartConsole();
      StatusMessage("mc.DXF.Save.Complete", e.FileName);
    }

    /// <summary>
    /// Warns only when major is "6", the config path matches the previous one, and a previous
    /// profile version exists. No warning is given when the first characters of both versions match
    /// and the previous build has at least three characters. For example, previous "5.2" warns,
    /// while "6.1" with build "123" does not.
    /// </summary>
    public void VersionCheck(string major)
    {
      if (App.PgmSet == null)
        return;
      bool pathSameAsPrevious = App.PgmSet.GetGeneralSettings.IsConfigFilePathSameAsPrevious();
      ResourcesBase.PDN_Resources.GetString("Application.ProductName.Build.Images.Number");
      string profileVersion = ProfileMng.GetPreviousProfileVersion();
      string previousProfileBuild = ProfileMng.GetPreviousProfileBuild();
      if (!(major == "6" & pathSameAsPrevious) || profileVersion.Length <= 0)
        return;
      char[] charArray1 = profileVersion.ToCharArray();
      char[] charArray2 = major.ToCharArray();
      if (charArray1[0] == charArray2[0] && !string.IsNullOrEmpty(previousProfileBuild) && previousProfileBuild.Length >= 3)
        return;
      JobLogMng.WriteLine("Your valroNia.Config.XML has been saved by a previous version. Start Tools > Options and set a new location for valronia.config.xml.");
      JobLogMng.WriteLine("If you share the same valroNia.Config.XML between V5 and V6 your registration settings will be lost.");
      Base.MessageBox.Show("Your valroNia.Config.XML has been saved by a previous version. Please use Menu: Tools > Options and review or set the location for valronia.config.xml. Using an older version of valronia (e.g. V5) may cause you to lose settings. (Check Messages for details.) ");
    }

    /// <summary>
    /// Returns true when the resource image build number, converted by Utility.ToUInt32, is greater
    /// than the stored profile build, or when the region needs a graphic rebuild. Whatever it
    /// returns, it applies the profile region to the app and language and reinitialises the
    /// resources.
    /// </summary>
    public bool VersionCheckImages()
    {
      string Value1 = ResourcesBase.PDN_Resources.GetString("Application.ProductName.Build.Images.Number");
      string Value2 = ProfileMng.GetPreviousProfileBuild();
      uint uint32_1 = Utility.ToUInt32(Value1);
      uint uint32_2 = Utility.ToUInt32(Value2);
      string region = ProfileMng.GetRegion();
      bool flag2 = uint32_1 > uint32_2 || ProfileMng.IsGraphicRegionBuildRequired();
      App.Region = region;
      ResourcesBase.PDN_Language.LanguageCode = region;
      ResourcesBase.PDN_Resources.Initialize();
      return flag2;
    }

    /// <summary>
    /// Returns true when the template build number is greater than the stored profile build, both
    /// converted by Utility.ToUInt32.
    /// </summary>
    public bool VersionCheckTemplate()
    {
      return Utility.ToUInt32(ResourcesBase.PDN_Resources.GetString("Application.ProductName.Build.Template.Number")) > Utility.ToUInt32(ProfileMng.GetPreviousProfileBuild());
    }

    /// <summary>
    /// Counts layer names invalid for MC_Constants.LayerNameLength and, if there are any, writes a
    /// layer report. Yes converts the names and No truncates them, each in its own undo
    /// transaction; Cancel sets e.Error. Returns true only when names were changed.
    /// </summary>
    public bool VerifyMCDLayers(SerializationEventArgs e)
    {
      bool flag = false;
      int invalidLayerNames = MCDMng.VerifyLayers(MC_Constants.LayerNameLength);
      if (invalidLayerNames > 0)
      {
        PrintLayers printLayers = new PrintLayers();
        if (printLayers.OpenDocument(Utility.GetCurrentPath(App.PgmSet, DocMng.FileName, true)))
        {
          printLayers.PrintLayersNow(LayerMng);
          printLayers.OpenPrintFile();
        }
        MessageResult messageResult = (MessageResult) Base.MessageBox.AskYesNoCancel(ResourcesBase.PDN_Resources.GetString("Save.Error.Layer.1000") + " " + invalidLayerNames.ToString());
        if (messageResult == MessageResult.Yes)
        {
          flag = true;
          SetCursor();
          using (UndoRedoManager.StartAndLock(DrawingLock(), "Layer.Convert.Names"))
          {
            MCDMng.ConvertLayerNames(MC_Constants.LayerNameLength);
            UndoRedoManager.CommitAndUnlock(DrawingUnLock());
          }
        }
        else if (messageResult == MessageResult.No)
        {
          flag = true;
          SetCursor();
          using (UndoRedoManager.StartAndLock(DrawingLock(), "Layer.Truncate.Names"))
          {
            MCDMng.TruncateLayerNames(MC_Constants.LayerNameLength);
            UndoRedoManager.CommitAndUnlock(DrawingUnLock());
          }
        }
        else
          e.Error = true;
      }
      return flag;
    }

    public bool VerifyMCDPoints(SerializationEventArgs e)
    {
      return this.VerifyMCDPoints(e, false);
    }

    /// <summary>
    /// When mcd reports lost points, writes a report and either asks the user or, with addToBase,
    /// only informs them. Yes removes the points. No, which is also the result of the inform-only
    /// path, adds them to the BASE layer. Cancel fails only an Mcd save. Returns true only when
    /// points were added.
    /// </summary>
    public bool VerifyMCDPoints(SerializationEventArgs e, bool addToBase)
    {
      bool flag1 = false;
      bool flag2 = false;
      MessageResult messageResult = MessageResult.No;
      if (mcd.VerifyPoints() > 0)
      {
        if (!flag2)
        {
          PrintLostPoints printLostPoints = new PrintLostPoints();
          if (printLostPoints.OpenDocument(Utility.GetCurrentPathFromDocMngFileName(this)))
          {
            printLostPoints.PrintLostPointsNow(App.PgmSet, LayerMng, MCDMng);
            printLostPoints.OpenPrintFile();
          }
        }
        else
          addToBase = true;
        if (!flag2)
        {
          StringBuilder stringBuilder = new StringBuilder();
          stringBuilder.Append(ResourcesBase.PDN_Resources.GetString("Save.Error.Point.1000"));
          stringBuilder.Append("\n\r");
          stringBuilder.Append("\n\r");
          if (addToBase)
          {
            stringBuilder.Append(ResourcesBase.PDN_Resources.GetString("Save.Error.Point.1020B"));
            stringBuilder.Append("\n\r");
          }
          else
          {
            stringBuilder.Append(ResourcesBase.PDN_Resources.GetString("Save.Error.Point.1010"));
            stringBuilder.Append("\n\r");
            stringBuilder.Append(ResourcesBase.PDN_Resources.GetString("Save.Error.Point.1020"));
            stringBuilder.Append("\n\r");
            // The last line of the question differs between Mcd saves and other save types.
            if (e.CurrentSaveType == SaveType.Mcd)
              stringBuilder.Append(ResourcesBase.PDN_Resources.GetString("Save.Error.Point.1030A"));
            else
              stringBuilder.Append(ResourcesBase.PDN_Resources.GetString("Save.Error.Point.1030B"));
          }
          stringBuilder.Append("\n\r");
          if (addToBase)
            App.Show(stringBuilder.ToString());
          else
            messageResult = (MessageResult) Base.MessageBox.AskYesNoCancel(stringBuilder.ToString());
        }
        // A new undo transaction opens only when no command is already active; using on a null
        // value is legal in C# and disposes nothing.
        bool flag3 = !UndoRedoManager.IsCommandActive;
        if (messageResult == MessageResult.Yes)
        {
          int num = 0;
          using (flag3 ? UndoRedoManager.StartAndLock(DrawingLock(), "RemovePoints") : null)
          {
            SortedList pnts = new SortedList();
            mcd.GetLostPoints(pnts);
            num = mcd.RemoveLostPoints(pnts);
            if (flag3)
              UndoRedoManager.CommitAndUnlock(DrawingUnLock());
          }
          JobLogMng.WriteLine(ResourcesBase.PDN_Resources.GetString("Save.Error.Point.2000") + " " + num.ToString());
        }
        else if (messageResult == MessageResult.No || flag2)
        {
          int num = 0;
          using (flag3 ? UndoRedoManager.StartAndLock(DrawingLock(), "AddPointsToBASE") : null)
          {
            SortedList pnts = new SortedList();
            mcd.GetLostPoints(pnts);
            num = mcd.AddLostPoints(pnts, "BASE");
            if (flag3)
              UndoRedoManager.CommitAndUnlock(DrawingUnLock());
            flag1 = true;
          }
          JobLogMng.WriteLine(ResourcesBase.PDN_Resources.GetString("Save.Error.Point.2010") + " " + num.ToString());
        }
        else if (messageResult == MessageResult.Cancel && e.CurrentSaveType == SaveType.Mcd)
          e.Error = true;
      }
      return flag1;
    }

    /// <summary>
    /// Writes the SVG through SvgManager with a unit scale, logs the time and file, and marks
    /// layers clean. For non-DGS documents it also exports a preview image under the same file
    /// name.
    /// </summary>
    public void SaveFile_SVG(SerializationEventArgs e)
    {
      using (SvgManager svgManager = new SvgManager(Owner, App.PgmSet, new PointD(1.0, 1.0), ""))
        svgManager.SaveSVG(mcd, e);
      this.JobLogMng.WriteLine(DateTime.Now.ToString() + " " + ResourcesBase.PDN_Resources.GetString("Save.Message.1000") + " " + e.FileName);
      LayerMng.SetDirty(false);
      if (!IsDgs)
        CommandExportImage("preview", e.FileName);
    }

    /// <summary>
    /// Forwards to the overload with false.
    /// </summary>
    public void AuditJobPriorToSave() => AuditJobPriorToSave(false);
  }
}
