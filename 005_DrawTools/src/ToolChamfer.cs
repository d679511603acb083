/*
 * Cuts the corner between two drawn lines with a straight connecting line set back by two
 * distances, then trims or extends both lines to its ends. Input comes either as form data
 * (command name, two distances, four point numbers) or by mouse clicks through six steps: steps
 * 1–2 take the distances and steps 3–6 take two points per line into clickPointNos. TrackerUpdate
 * previews the result by calling CalcNewPoint without storing, while StoreLine calls it with
 * storing inside an undo transaction. One-touch selection can fill all four point slots from one
 * pick, and in DGS mode a "Last.Line" postback is chamfered as soon as the tool starts.
 */
using System;
using System.Collections;
using System.Linq;
using Base;
using Base.Drawing;
using JaltaRa;
using File_MCD;

namespace DrawTools
{
  class ToolChamfer : ToolObject
  {
    /// <summary>
    /// Cursor positions of the line picks at step 3 (index 0) and step 5 (index 1); passed to
    /// FilletBetweenTwoLines and reset to empty points after a committed store.
    /// </summary>
    private PointD[] clickPoints = new PointD[] { new PointD(), new PointD() };
    /// <summary>
    /// The two setback distances given to FilletBetweenTwoLines; a zero deltax blocks both the
    /// preview and completion, and a zero deltay is replaced by deltax in GetInputData.
    /// </summary>
    private double deltax;
    private double deltay;

    public ToolChamfer(DrawTools.App.AppManager Appin, string data, int type) : base(Appin)
    {
      Ex = data;
      ToolType = type;
      // Six steps cover the two distance entries plus four point picks; ValidClickPoints sizes
      // every point array used by GetInputData, StoreLine and TrackerUpdate.
      Steps = 6;

      AddFirstMenuName("Draw.Chamfer");

      UseExtendedDataEntry = true;
      AllowObjectSelectionMenu = true;
      ValidClickPoints = 4;
    }

    /// <summary>
    /// Prepares the form or the DGS state, and in DGS mode either completes a chamfer from the last
    /// line at once or waits at the first point step.
    /// </summary>
    public override void ToolStart(string func, DrawAreaControl drawArea)
    {
      base.ToolStart(func, drawArea);

      // DGS-only drawings store the new line under the DGS line code rather than the chamfer code.
      PointData.DefaultCode = drawArea.IsDGSMeltaDexOnly ? "DGSLINE" : "CHAMFER";

      if (!IsDGS && !ValidInputForm()) { InputForm = drawArea.FormFactory.CreateForm(ToolType); }

      ClearLastPointData();
      ClearClickPointNumbers();

      InputShow();

      // Switches are added only when the list is empty, so starting the tool again does not add
      // them twice.
      if (this.Switches.Count == 0)
      {
        AddFormSwitch(drawArea, "07.Auto.Store");

        AddFormSwitch(drawArea, "25.One.Touch.Select", IsDGS);

        AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
      }

      if (!IsDGS)
      {
        ToolSetFocus(drawArea);   // assumes tool start is called after a new tool has been created
        InputForm.SendCommand("InputForm.InputChangedSendMessage");
      }
      else
      {
        drawArea.DgsMng.KeyboardPostCommand = "";

        drawArea.SetDGSMouseUse(true);

        // DGS mode has no distance fields, so both distances start from the last stored tool
        // radius, which is also shown in the readout.
        deltax = deltay = this.App.PgmSet.GetToolSettings.LastToolRadius;

        drawArea.DgsMng.DGSReadoutQD = deltax;

        // FindOneTouchArc fills the four point slots from the link points and returns Steps on
        // success; the line is stored without its own redraw, a delayed redraw is posted, and the
        // tool is cancelled whether or not the line was found.
        if (drawArea.PostBackMng.ContainsData("Last.Line"))
        {
          uint[] linept = drawArea.PostBackMng.GetLinkPoints("Last.Line");

          CurrentStep = FindOneTouchArc(drawArea, linept);

          if (CurrentStep != Steps)
          {
            InputDataKey = DisplayMessage(drawArea, "mc.Error.LineNotFound02");
          }
          else
          {
            StoreLine(drawArea, "NewArc", PointData, false, linept);

            drawArea.PostCommandReDrawAllDelay();
          }

          drawArea.ToolCancel();
        }
        else
        {
          // Distances are already set here, so clicking starts at the first point step.
          CurrentStep = 3;

          drawArea.ViewRefresh();

          PostReDrawAll(drawArea);
        }
      }
    }

    /// <summary>
    /// Gives DGS mode its mouse back, or drops form focus otherwise, before the base cancel runs.
    /// </summary>
    public override bool ToolCancel(DrawAreaControl drawArea)
    {
      if (IsDGS)
      {
        drawArea.SetDGSMouseUse(true);
      }
      else
      {
        ToolSetFocusLost(drawArea);
      }

      return base.ToolCancel(drawArea);
    }

    public override bool SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
    {
      RelayObjectSelection(drawArea, obj);

      return false; //Returns true if another entity must be selected
    }

    /// <summary>
    /// Parses the form fields: data[1] and data[2] are distances and data[3] to data[6] are point
    /// numbers; returns true only when every field parsed, all four point slots are nonzero and
    /// deltax is nonzero.
    /// </summary>
    public override bool GetInputData(DrawAreaControl drawArea, string[] data)
    {
      bool completed = false;
      // Starts at 1 because data[0] holds the command name. cnt is incremented before each parse
      // runs, so cnt - 1 is the failing field: if deltay fails, cnt is already 3 and ToolError
      // reports field 2.
      int cnt = 1;

      TrackerReset(drawArea);

      try
      {
        deltax = this.App.PgmSet.DistanceValue(data[cnt++]);

        deltay = this.App.PgmSet.DistanceValue(data[cnt++]);

        PointValidation(drawArea, 0, data[cnt++]);
        PointValidation(drawArea, 1, data[cnt++]);
        PointValidation(drawArea, 2, data[cnt++]);
        PointValidation(drawArea, 3, data[cnt++]);

        // Sentinel meaning every field parsed; after an exception cnt stays below 99 and the
        // finally block leaves completed false.
        cnt = 99;
      }
      catch (Exception ex)
      {
        ToolError(cnt - 1, ex.Message);
      }
      finally
      {
        if (cnt >= 99)
        {
          completed = true;
          // Any point slot still zero leaves the input incomplete.
          for (int ix = 0; ix < ValidClickPoints; ix++)
          {
            if (clickPointNos[ix] == 0)
              completed = false;
          }

          // Entering 2 and 0 gives a 2 by 2 setback, because the zero deltay takes the value of
          // deltax.
          if (SurveyMaths.iszero(deltax))
          {
            completed = false;
          }
          else
            if (SurveyMaths.iszero(deltay))
          {
            deltay = deltax;
          }

          if (completed)
          {
            // The preview is drawn only for commands whose name contains "Input", and only once
            // the input is complete.
            if (data[0].Contains("Input"))
            {
              TrackerUpdate(drawArea, 3, new PointD(), 0, false);
            }
          }
        }
      }
      return completed;
    }

    /// <summary>
    /// Handles only "NewLine" commands: the data is parsed again through GetInputData, then point
    /// attributes are read, and a jump to the toolbar returns false before anything is stored.
    /// </summary>
    public override bool NewEntity(DrawAreaControl drawArea, string[] data)
    {
      bool ok = false;

      string[] returndata = new string[10];

      if (data[0].Contains("NewLine"))
      {
        if (GetInputData(drawArea, data))
        {
          NewEntityBase thisPoint = GetPointEntryData(drawArea, data);

          if (thisPoint.JumpToToolBar)
          {
            return false;
          }

          StoreLine(drawArea, data[0], thisPoint);
        }
      }

      return ok;
    }

    /// <summary>
    /// Stores using the tool's own PointData.
    /// </summary>
    private bool StoreLine(DrawAreaControl drawArea, string func)
    {
      return StoreLine(drawArea, func, PointData);
    }

    /// <summary>
    /// Builds the chamfer from the four point slots inside an undo transaction, then resets the
    /// step and redraws; returns false and stores nothing if any point slot has no file point or
    /// thisPoint is null.
    /// </summary>
    private bool StoreLine(DrawAreaControl drawArea, string func, NewEntityBase thisPoint, bool redraw = true, uint[] pnts = null)
    {
      bool ok = true;

      double feast = 0;
      double fnorth = 0;
      double teast = 0;
      double tnorth = 0;
      double ctre = 0;
      double ctrn = 0;

      // One file point per slot: indexes 0 and 1 belong to the first line, 2 and 3 to the second.
      MCfilept[] fpt = new MCfilept[ValidClickPoints];

      for (int ix = 0; ix < ValidClickPoints; ix++)
      {
        fpt[ix] = drawArea.mcd.GetFilePoint(clickPointNos[ix]);
        if (fpt[ix] == null)
          ok = false;
      }

      if (ok && thisPoint != null)
      {
        using (ControlBase.CaldeLin.UndoRedoManager.StartAndLock(drawArea.DrawingLock(), func))
        {
          // Stays 0 outside DGS mode; in DGS mode a result of -1 from GetAutoStringLayerID cancels
          // the transaction.
          long layerID = 0;
          if (IsDGS)
          {
            layerID = GetAutoStringLayerID(drawArea, pnts);
          }

          ok = CalcNewPoint(drawArea, fpt, out feast, out fnorth, out teast, out tnorth, out ctre, out ctrn, true, thisPoint);

          // Commits only when the geometry succeeded and a layer was found; otherwise
          // CancelAndUnlock rolls back everything CalcNewPoint added.
          if (ok && layerID != -1)
          {
            clickPoints[0] = new PointD();
            clickPoints[1] = new PointD();

            ControlBase.CaldeLin.UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
          }
          else
            ControlBase.CaldeLin.UndoRedoManager.CancelAndUnlock(drawArea.DrawingUnLock());
        }

        // Going back to step 3 keeps the distances, so the next corner needs only point picks.
        if (IsDGS)
        {
          CurrentStep = 3;
        }
        else
        {
          if (ValidInputForm())
          {
            InputSetStoreComplete(true);

            InputSetFocusToControl(CurrentStep = 3);

            Tool.ClearStatusMessage(drawArea);
          }
        }

        if (redraw)
        {
          drawArea.PostCommandReDrawAllDelay();
        }

        // In DGS mode the rebuild is posted on every platform except Android.
        if (IsDGS && !Base.Platform.IsAndroid)
          drawArea.PostCommandRebuildDelay();
      }

      return ok;
    }

    /// <summary>
    /// Finds the two chamfer end points (fp, tp) with FilletBetweenTwoLines. When updateNow is
    /// false it only returns coordinates for the preview; when true it adds the new line and its
    /// end points, trims each source line to its chamfer end and cleans up the points. Returns
    /// false if no solution is found.
    /// </summary>
    private bool CalcNewPoint(DrawAreaControl drawArea, MCfilept[] fpt, out double feast, out double fnorth, out double teast, out double tnorth, out double ctre, out double ctrn, bool updateNow, NewEntityBase thisPoint)
    {
      bool ok = false;

      feast = 0;
      fnorth = 0;
      teast = 0;
      tnorth = 0;
      ctre = 0;
      ctrn = 0;

      // p[0] and p[1] are the first line, p[2] and p[3] the second; the pick positions in
      // clickPoints go with them to the geometry call.
      PointW[] p = new PointW[] { fpt[0].GetPointW(), fpt[1].GetPointW(), fpt[2].GetPointW(), fpt[3].GetPointW() };
      PointW fp = new PointW();
      PointW tp = new PointW();

      if (GeometryTools.FilletBetweenTwoLines(deltax, deltay, p, clickPoints, fp, tp, IsDGS))
      {
        ArrayList pntlist = new ArrayList();

        ok = true;

        int zonei = 0;
        teast = tp.e;
        tnorth = tp.n;
        feast = fp.e;
        fnorth = fp.n;

        // Everything below changes the drawing and relies on the undo transaction opened by
        // StoreLine.
        if (updateNow)
        {
          bool newPoint = true;

          uint ptno1 = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, feast, fnorth, thisPoint, zonei);
          uint ptno2 = FindAddNewWorldPoint(drawArea, drawArea.MCDMng, teast, tnorth, thisPoint, zonei);

          DrawLine lin = new DrawLine(drawArea, feast, fnorth, teast, tnorth);

          lin.SetPointNo(0, ptno1);
          lin.SetPointNo(1, ptno2);

          lin.AddObjectToDrawing();

          // Both source lines count as coincident only when each lies on the same internal layer;
          // only then does mlayeri carry that layer's ID.
          Layer fromLayer = drawArea.LayerMng.GetInternalLayerByEntity(new uint[] { fpt[0].ptno, fpt[1].ptno }, typeof(DrawLine));
          Layer toLayer = drawArea.LayerMng.GetInternalLayerByEntity(new uint[] { fpt[2].ptno, fpt[3].ptno }, typeof(DrawLine));
          bool isCoincidentLayer = (fromLayer != null && toLayer != null && fromLayer.ID == toLayer.ID && fromLayer.LayerInternal);
          long mlayeri = (isCoincidentLayer ? fromLayer.ID : 0);

          pntlist.Add(fpt[0].ptno);
          pntlist.Add(fpt[1].ptno);
          pntlist.Add(fpt[2].ptno);
          pntlist.Add(fpt[3].ptno);

          PointW[] p1 = new PointW[] { new PointW(feast, fnorth), new PointW(teast, tnorth) };
          double pe = 0, pn = 0, l = 0;

          // fd and td are fp's perpendicular offsets from the first and second line; the scratch
          // outputs pe, pn and l are shared and ignored.
          double fd = SurveyMaths.perpoffs(feast, fnorth, fpt[0].east, fpt[0].north, fpt[1].east, fpt[1].north, ref pe, ref pn, ref l);
          double td = SurveyMaths.perpoffs(feast, fnorth, fpt[2].east, fpt[2].north, fpt[3].east, fpt[3].north, ref pe, ref pn, ref l);

          // Selects which chamfer end belongs to the first line. For example, fd 0.0 and td 1.4
          // give p1i 0, so the first line is cut to fp and later the second line to tp.
          int p1i = Math.Abs(fd) < Math.Abs(td) ? 0 : 1;

          PointW ispoint = new PointW();
          // ispoint receives the intersection of the two lines and serves as the corner for
          // deciding which end of each line is kept.
          SurveyMaths.linesIntersect(p, ispoint, true, true, true);

          //Find selected end of line
          int fpti = 0;
          int tpti = 2;
          // The end farther from the corner is kept as the start of the trim vector. For example,
          // with p[0] 1 m and p[1] 10 m from the corner, fpti becomes 1 and slots 0 and 1 are
          // swapped, so slot 0 always holds the kept end.
          if (SurveyMaths.distance(p[1], ispoint) > SurveyMaths.distance(p[0], ispoint))
          {
            uint tno = clickPointNos[0];
            clickPointNos[0] = clickPointNos[1];
            clickPointNos[1] = tno;

            fpti = 1;
          }

          // For the second line, p[3] is used as the kept end when it is farther from the corner
          // than p[2].
          if (SurveyMaths.distance(p[3], ispoint) > SurveyMaths.distance(p[2], ispoint))
          {
            tpti = 3;
          }

          double[] fvect = new double[] { fpt[fpti].east, fpt[fpti].north, p1[p1i].e, p1[p1i].n };

          //Closing multiple entities in a mult-complete Datastring not supported so have LineArc code ignore if lines are combined and AutoString doing all the work.
          if (!isCoincidentLayer || !IsDGS)
          {
            TrimExtendLineArc(drawArea, null, fvect, PointData.DefaultCode, false, false, thisPoint);
          }

          // The second line takes the other chamfer end.
          if (p1i == 0) { p1i = 1; }
          else { p1i = 0; }

          double[] tvect = new double[] { fpt[tpti].east, fpt[tpti].north, p1[p1i].e, p1[p1i].n };

          // Slots 0 and 1 are loaded with the second line's points, kept end first, before its
          // trim; after this the first line's point numbers are no longer in those slots.
          if (tpti == 2)
          {
            clickPointNos[0] = clickPointNos[2];
            clickPointNos[1] = clickPointNos[3];
          }
          else
          {
            clickPointNos[0] = clickPointNos[3];
            clickPointNos[1] = clickPointNos[2];
          }

          if (!isCoincidentLayer || !IsDGS)
          {
            TrimExtendLineArc(drawArea, null, tvect, PointData.DefaultCode, false, false, thisPoint);
          }

          // When the corner point exists on a shared internal layer, the layer swaps that corner
          // vertex for the two chamfer ends, and the separate line is marked deleted instead of
          // being added to the layer.
          if (isCoincidentLayer)
          {
            Layer segLayer = drawArea.LayerMng.GetLayerByID(mlayeri);
            uint coppt = drawArea.MCDMng.FindMCPoint(ispoint.e, ispoint.n);

            if (coppt != 0 && segLayer != null)
            {
              fromLayer.AddVertex(lin.GetPointNo(0));
              fromLayer.AddVertex(lin.GetPointNo(1));
              fromLayer.RemoveVertex(coppt);

              lin.Deleted = true;

              newPoint = false;
            }
          }

          if (newPoint)
          {
            lin.AddObjectToMCLayer();
          }

          // Cleans up using the four original point numbers collected before the slots were
          // rearranged.
          drawArea.LayerMng.CleanUpPoints(drawArea.MCDMng, pntlist);

          if (!newPoint)
          {
            drawArea.CommandRebuildNow();
          }
        }
      }
      else
      {
        if (updateNow)
          DisplayMessage(drawArea, "mc.Error.ParallelBearings");
      }

      return ok;
    }

    /// <summary>
    /// Removes the preview entity and any guide entities.
    /// </summary>
    public override void TrackerReset(DrawAreaControl drawArea)
    {
      DestroyCurrentEntity();

      drawArea.GuideMng.ClearGuideEntities();
    }

    /// <summary>
    /// Redraws the preview for handle 3 only, and only while deltax is nonzero: both chamfer ends
    /// are computed without storing and drawn as tracker handles 1 and 2.
    /// </summary>
    public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, uint snapptno, bool select)
    {
      if (!SurveyMaths.iszero(deltax))
      {
        if (handle == 3)
        {
          double feast;
          double fnorth;
          double teast;
          double tnorth;
          double ctre;
          double ctrn;

          bool ok = true;

          TrackerReset(drawArea);

          MCfilept[] fpt = new MCfilept[ValidClickPoints];

          for (int ix = 0; ix < ValidClickPoints; ix++)
          {
            fpt[ix] = drawArea.mcd.GetFilePoint(clickPointNos[ix]);
            if (fpt[ix] == null)
              ok = false;
          }
          if (ok)
          {
            ok = CalcNewPoint(drawArea, fpt, out feast, out fnorth, out teast, out tnorth, out ctre, out ctrn, false, null);

            if (ok)
            {
              TrackerDrawLine(drawArea, 1, new PointD(feast, fnorth));

              TrackerDrawLine(drawArea, 2, new PointD(teast, tnorth));
            }
          }
        }
      }
    }

    /// <summary>
    /// Turns FindOneTouchEntities' result into a step: failure (-1) gives 3, so picking restarts at
    /// the first point, and success gives Steps, which ToolStart checks for.
    /// </summary>
    private int FindOneTouchArc(DrawAreaControl drawArea, uint[] selectedPointNo)
    {
      if (FindOneTouchEntities(drawArea, null, selectedPointNo) != 0)
      {
        return 3;
      }

      return Steps;
    }

    /// <summary>
    /// Fills all four point slots from two lines found at the given point numbers, puts them into
    /// dataout as text when it is given, and returns 0; returns -1 if fewer than two lines are
    /// found.
    /// </summary>
    private int FindOneTouchEntities(DrawAreaControl drawArea, string[] dataout, uint[] selectedPointNo)
    {
      ArrayList entList = null;
      // With more than two points, one line is taken at each of the first two points; otherwise
      // the lines touching the first point are used, falling back to the second point when fewer
      // than two were found.
      if (selectedPointNo.Length > 2)
      {
        ArrayList ents1 = drawArea.LayerMng.FindAllEntities(selectedPointNo[0], typeof(DrawLine));
        ArrayList ents2 = drawArea.LayerMng.FindAllEntities(selectedPointNo[1], typeof(DrawLine));

        if (ents1 != null && ents1.Count > 0 && ents2 != null && ents2.Count > 0)
        {
          entList = new ArrayList(2);
          entList.Add(ents1[0]);
          entList.Add(ents2[0]);
        }
      }
      else
      {
        if (selectedPointNo.Length >= 1)
        {
          entList = drawArea.LayerMng.FindAllEntities(selectedPointNo[0], typeof(DrawLine));
        }

        if (selectedPointNo.Length == 2)
        {
          if (entList == null || entList.Count < 2)
          {
            entList = drawArea.LayerMng.FindAllEntities(selectedPointNo[1], typeof(DrawLine));
          }
        }
      }

      if (entList != null && entList.Count > 1)
      {
        Entity ent1 = (Entity)entList[0];
        Entity ent2 = (Entity)entList[1];

        uint[] pt1 = ent1.GetAllPointNos();
        uint[] pt2 = ent2.GetAllPointNos();

        // Slots 0 and 2 get the ends the two lines share. For example, line A (5,7) and line B
        // (9,5) match at pt1[0] == pt2[1], giving slots 5, 7, 5, 9. The last branch also covers
        // lines that share no end.
        if (pt1[0] == pt2[0])
        {
          clickPointNos[0] = pt1[0];
          clickPointNos[1] = pt1[1];
          clickPointNos[2] = pt2[0];
          clickPointNos[3] = pt2[1];
        }
        else if (pt1[0] == pt2[1])
        {
          clickPointNos[0] = pt1[0];
          clickPointNos[1] = pt1[1];
          clickPointNos[2] = pt2[1];
          clickPointNos[3] = pt2[0];
        }
        else if (pt1[1] == pt2[0])
        {
          clickPointNos[0] = pt1[1];
          clickPointNos[1] = pt1[0];
          clickPointNos[2] = pt2[0];
          clickPointNos[3] = pt2[1];
        }
        else
        {
          clickPointNos[0] = pt1[1];
          clickPointNos[1] = pt1[0];
          clickPointNos[2] = pt2[1];
          clickPointNos[3] = pt2[0];
        }

        // The four point numbers are written into dataout from index 2 onward.
        int cnt = 2;
        if (dataout != null)
        {
          dataout[cnt++] = App.PgmSet.IntegerText(clickPointNos[0]);
          dataout[cnt++] = App.PgmSet.IntegerText(clickPointNos[1]);
          dataout[cnt++] = App.PgmSet.IntegerText(clickPointNos[2]);
          dataout[cnt++] = App.PgmSet.IntegerText(clickPointNos[3]);
        }
        // Success puts the tool on its final step, ready to store.
        CurrentStep = Steps;
        return 0;
      }
      return -1;
    }

    /// <summary>
    /// Handles one click for the current step, records the result in data and clickPointNos, and
    /// then either stores the line at once (DGS) or passes data to the form and moves to the next
    /// step.
    /// </summary>
    public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
    {
      PointD cursorPoint = drawArea.BackTrackOnMouseUpD(e.Location);
      PointI cursorPointI = drawArea.BackTrackOnMouseUp(e.Location);

      uint guidept = 0;
      string[] data = new string[10];

      double vinc = 0;
      uint[] onept = null;

      TrackerReset(drawArea);
      SetCurrentEditControl(-1, true);

      // Distance steps take a picked line; CheckDirection receives deltax (deltay at step 2) by
      // reference, and the result is shown as text.
      if (CurrentStep == 1)
      {
        Entity line = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));

        if (line != null)
        {
          onept = line.GetAllPointNos();
          CheckDirection(drawArea, cursorPoint, ref onept, ref vinc, ref deltax);

          data[CurrentStep - 1] = App.PgmSet.DistanceTextLong(deltax);
          InputDataKey = 0;
        }
        else
        {
          InputDataKey = DisplayMessage(drawArea, "mc.Error.LineNotFound01");
        }
      }
      else if (CurrentStep == 2)
      {
        Entity line = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));

        if (line != null)
        {
          onept = line.GetAllPointNos();
          CheckDirection(drawArea, cursorPoint, ref onept, ref vinc, ref deltay);

          data[CurrentStep - 1] = App.PgmSet.DistanceTextLong(deltay);
          InputDataKey = 0;
        }
        else
        {
          InputDataKey = DisplayMessage(drawArea, "mc.Error.LineNotFound01");
        }
      }
      else if (CurrentStep == 3 || CurrentStep == 4 || CurrentStep == 5 || CurrentStep == 6)
      {
        // Point steps first try to snap to an existing point.
        guidept = SnapGuidePoint(drawArea, cursorPointI, ref cursorPoint, false, true);
        if (!BreakCurrentAction)
        {
          if (guidept != 0)
          {
            // One-touch applies only at the first point step and tries to fill all four slots from
            // the snapped point.
            if (Switches["25.One.Touch.Select"] && CurrentStep == 3)
            {
              InputDataKey = FindOneTouchEntities(drawArea, data, new uint[] { guidept });
            }

            // A negative key means one-touch has not filled the slots, so only this step's point
            // is recorded.
            if (InputDataKey < 0)
            {
              data[CurrentStep - 1] = App.PgmSet.IntegerText(guidept);
              // Steps 3-6 map to point slots 0-3; a step-3 pick therefore writes slot 0.
              clickPointNos[CurrentStep - 3] = guidept;
              InputDataKey = 0;
            }
          }
          else
          {
            // With no point under the cursor, steps 3 and 5 accept a whole line instead.
            if (CurrentStep == 3 || CurrentStep == 5)
            {
              Entity obj = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
              if (obj != null && CurrentStep == 3 && Switches["25.One.Touch.Select"])
              {
                onept = obj.GetAllPointNos();
                CheckDirection(drawArea, cursorPoint, ref onept);

                InputDataKey = FindOneTouchEntities(drawArea, data, onept);
                if (InputDataKey == 0)
                  guidept = clickPointNos[0];
              }

              // we found a line, but it was not accompanyed by other one touch entities
              // user will have to complete one touch manually
              if (obj != null && InputDataKey == -1)
              {
                // A line pick fills both ends of one line at once: slots 0 and 1 at step 3, slots
                // 2 and 3 at step 5. Both numbers are written for this step and the next.
                int fpi = 0;
                int tpi = 1;
                if (CurrentStep == 3)
                {
                  clickPoints[0].Copy(cursorPoint);
                }
                else
                if (CurrentStep == 5)
                {
                  clickPoints[1].Copy(cursorPoint);

                  fpi = 2;
                  tpi = 3;
                }
                clickPointNos[fpi] = obj.GetPointNo(0);
                clickPointNos[tpi] = obj.GetPointNo(1);

                guidept = clickPointNos[fpi];

                CheckDirection(drawArea, cursorPoint, ref clickPointNos[fpi], ref clickPointNos[tpi]);

                data[CurrentStep - 1] = App.PgmSet.IntegerText(clickPointNos[fpi]);
                data[CurrentStep] = App.PgmSet.IntegerText(clickPointNos[tpi]);

                InputDataKey = 0;

                // Both ends are known, so the separate second-point step is skipped.
                NextStep();
              }
            }
          }

          // Zero means neither a point nor a line was usable.
          if (guidept == 0)
          {
            InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
          }
        }
      }
      // In DGS mode a good step-4 pick moves on automatically, and reaching the last step stores
      // at once.
      if (IsDGS)
      {
        if (CurrentStep == 4 && InputDataKey == 0)
        {
          NextStep();
        }
        else if (CurrentStep == Steps)
        {
          // Swaps the ends within each line, (a,b,c,d) to (b,a,d,c); the same order is passed on
          // as the points for the layer lookup.
          uint[] selectedpnts = new uint[] { clickPointNos[1], clickPointNos[0], clickPointNos[3], clickPointNos[2] };

          clickPointNos[0] = selectedpnts[0];
          clickPointNos[1] = selectedpnts[1];
          clickPointNos[2] = selectedpnts[2];
          clickPointNos[3] = selectedpnts[3];

          StoreLine(drawArea, "NewLine", PointData, true, selectedpnts);
        }
      }
      else
      {
        // In form mode, accepted data goes into the form, and the step moves on unless auto-store
        // has already stored the line.
        if (ValidInputForm() && !BreakCurrentAction)
        {
          if (InputDataKey > -1)
          {
            InputSetData(data);

            if (!ToolAutoStore(drawArea))
            {
              NextStep();
            }
          }
          InputSetFocusToControl(false);    // don't force focus to start of form
        }
      }

      base.OnMouseUp(drawArea, e);
    }

    /// <summary>
    /// Keeps the step in line with the form's current field, sets which snap types each step
    /// accepts, and refreshes the preview.
    /// </summary>
    public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
    {
      bool fast = e.Button == MouseButtons.Middle;

      //Point of the cursor in world coordinates (double precision)
      PointD cursorPoint = drawArea.BackTrackMouseD(e.Location, true, !fast);

      //Point of the cursor in world coordinates (integer only) for snap to pixel distance
      PointI cursorPointI = drawArea.BackTrackMouse(e.Location, true, !fast);

      // The form's focused field drives the step, so clicking another field changes what the next
      // click means.
      CurrentStep = CurrentEditControl();

      // Grid snap is off on every step; distance steps snap to lines only, steps 3 and 5 to points
      // or lines, and steps 4 and 6 to points only.
      if (CurrentStep == 1 || CurrentStep == 2)
      {
        SnapGrid = SnapTypeAllowed.NoSnap;

        SnapPoint = SnapTypeAllowed.LineSnap;
      }
      else
        if (CurrentStep == 3)
      {
        SnapGrid = SnapTypeAllowed.NoSnap;

        SnapPoint = SnapTypeAllowed.PointAndLineSnap;
      }
      else
        if (CurrentStep == 4)
      {
        SnapGrid = SnapTypeAllowed.NoSnap;

        SnapPoint = SnapTypeAllowed.PointSnap;
      }
      else
        if (CurrentStep == 5)
      {
        SnapGrid = SnapTypeAllowed.NoSnap;

        SnapPoint = SnapTypeAllowed.PointAndLineSnap;
      }
      else
        if (CurrentStep == 6)
      {
        SnapGrid = SnapTypeAllowed.NoSnap;

        SnapPoint = SnapTypeAllowed.PointSnap;
      }

      // The preview is rebuilt only when no live tracker entity exists.
      if (CurrentEntity == null || CurrentEntity.Deleted)
      {
        TrackerUpdate(drawArea, 3, new PointD(), clickPointNos[0], false);   //Update as if we move a point
      }

      SnapGuidePoint(drawArea, cursorPointI, ref cursorPoint);

      base.OnMouseMove(drawArea, e);
    }
  }
}
