/*
 * Builds a line between two point numbers, picked by snapping mouse clicks or typed into an input
 * form, and stores it as a new drawing entity inside an undo transaction. OnMouseUp fills
 * clickPointNos[0] at step 1 and clickPointNos[1] at step 2, and OnMouseMove keeps a rubber-band
 * preview in CurrentEntity. In form mode the numbers are pushed to the form, which later calls
 * NewEntity with a "NewLine" command. In DGS mode step 2 posts "StoreNew" instead. Both commands
 * reach StoreLine. With Join2Points set, the end number of each stored line becomes the start of
 * the next, through clickPointNos and the save field.
 */
using System;
using System.Linq;

using Base.Drawing;
using File_MCD;
using ControlBase.CaldeLin;

using CommonSettings;

namespace DrawTools
{
  using JaltaRa;

  public class ToolLine : ToolObject
  {
    /// <summary>
    /// Set in ToolStart when the menu function is "Draw.Line.Plus". In form mode with no Ex,
    /// GetInputData also reads it from the input data, and GetToolName then reports the ".Plus"
    /// name.
    /// </summary>
    public Boolean Join2Points;
    /// <summary>
    /// One instance is reused for every mouse event and cleared with the current click point at the
    /// start of each handler.
    /// </summary>
    protected SnapResults snapResult;
    /// <summary>
    /// Set in DGS OnMouseUp when the mouse is not in use and the end point is being placed. It then
    /// blocks further DGS clicks until ToolStart clears it.
    /// </summary>
    protected Boolean StopDGSClick;
    /// <summary>
    /// Point number of the most recent line end, taken in StoreLine. In DGS mode with Join2Points,
    /// a non-zero value makes OnMouseUp go straight to step 2 and becomes the next start point.
    /// </summary>
    protected UInt32 save;

    public ToolLine(DrawTools.App.AppManager Appin) : base(Appin)
    {
      snapResult = new SnapResults(Appin);
    }

    public ToolLine(DrawTools.App.AppManager Appin, string data, int type) : this(Appin)
    {
      Ex = data;
      ToolType = type;
    }

    public override void Initial()
    {
      Steps = 3;
      AddFirstMenuName("Draw.Line");
      AllowNewPoint = true;
      SnapPoint = SnapTypeAllowed.PointSnap;
      SnapGrid = SnapTypeAllowed.GridSnap;
      UseExtendedDataEntry = true;
      AllowObjectSelectionMenu = true;
      SnapCanditates = new PointNoConcurrentDictionary();
      base.Initial();
    }

    public override string GetToolName()
    {
      string Tool = base.GetToolName();
      if (Join2Points == true) return Tool + ".Plus";
      return Tool;
    }

    /// <summary>
    /// When the line tool is selected from menu, start it up clear everything and start new data entry
    /// for setting the line points. This is also called after completing a line, so do not clear for continue options
    /// </summary>
    public override void ToolStart(string func, DrawAreaControl drawArea)
    {
      Join2Points = func == "Draw.Line.Plus";
      save = 0;
      // The non-short-circuit OR runs the setup for every non-DGS start, but for DGS only when no
      // DGS line is in progress. The in-progress flag is set at the end of this method and cleared
      // by ToolCancel, so restarts after each stored DGS line keep their state.
      if ((!ToolInProgressDGS | !IsDGS))
      {
        CurrentStep = 1;
        base.ToolStart(func, drawArea);
        
        PointData.Initial("LINEPT");

        // Because && binds tighter than ||, this reads as (no Ex and not "Terrain.Section") or
        // DGS, so DGS always enters.
        if (string.IsNullOrEmpty(Ex) && func != "Terrain.Section" || IsDGS)
        {
          if (!IsDGS)
          {
            if (!ValidInputForm()) InputForm = drawArea.FormFactory.CreateForm(ToolType);
            // If point entities were selected before the tool started, the form is told to default
            // its points to that selection.
            if (drawArea.SetPostBackSelection(typeof(DrawPoint))) InputForm.SendCommand("InputForm.DefaultToSelected.True");
            InputShow();
          }
          else
          {
            StopDGSClick = false;
            PointData = new NewEntityBase(App.PgmSet);
            if (App.IsDGSMeltaDexOnly) SnapPoint = App.PgmSet.GetViewSettings.SnapPointDGS ? SnapTypeAllowed.PointSnap : SnapTypeAllowed.NoSnap;
            ClearTrackers();
            AddTracker(new TrackerLine(true));
            TrackersStart(drawArea);
          }

          if (Switches.Count == 0)
          {
            AddFormSwitch(drawArea, "05.Allow.New.Points", IsDGS);
            AddFormSwitch(drawArea, "25.Ortho.Lock", IsDGS);
            AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
            
          }
          base.ToolSetFocus(drawArea);
          if (IsDGS && !ToolInProgressDGS)
          {
            // Checks the exact type, so subclasses of this tool skip re-highlighting the
            // "Menu.500.402" console button.
            if (this.GetType() == typeof(ToolLine))
            {
              var rslt = drawArea.LayerMng.SelectConsoleButtonEntity("Menu.500.402", true);
              drawArea.ToolMng.AddSelectedTool(rslt, "Menu.500.402");  // Pick gets reset, fix it back to selected
            }
            ResetTrackerOnReDraw = false;
            drawArea.LayerMng.SelectConsoleButtonEntity("Menu.400.414", false);
            TrackerReset(drawArea);
            Start = true;
            if (drawArea.IsDGSMeltaDexOnly) PointData.SetFieldCodeLayer(drawArea, MC_Constants.DGS_CODE_JOIN_ANY);
            drawArea.PostCommand("SetConsoleReadoutsByTool.Start");

            // Without a mouse, the DGS event from the mandrel is fed to OnMouseUp at once, so the
            // start point is taken without a click.
            if (!drawArea.IsDGSMouseInUse)
            {
              OnMouseUp(drawArea, drawArea.DcmMng.GetMouseOrMandrelEventArgs(-1));
            }
          }
          else
          {
            // Non-DGS starts try to begin from the point stored under "Last.Point".
            LoadStartPoint(drawArea.PostBackMng.GetLinkPoints("Last.Point"));
          }
        }
      }

      ToolInProgressDGS = true;
    }

    //===================================
    //============== steps processed in order of number
    //============== -1 is used after steps with sub tools complete to complete the tool
    //============== 1.  find location in drawArea  : IN => mouse location     OUT => clickPointNos[0] = pointno
    //============== 2.  find location in drawArea  : IN => we are in pt:pt process    OUT => calc x,y,z,frompoint
    //============== 3.  Tracker for line segment   : IN => we are in segment process  OUT => calc segment azimuth and distance
    //============== 4.  user input handling        : IN => user input data entered   OUT => calc angle, distance, ON, ctl
    //=======
    public override bool ToolCancel(DrawAreaControl drawArea, string func)
    {
      bool okToDestroy = false;
      // In DGS mode with no mouse, a plain cancel at step 2 first places the end point through a
      // synthetic mouse-up. The method then returns false before the snap candidates are cleared
      // and before the base cancel runs. Passing "force" skips this and always cancels fully.
      if (IsDGS & (func != "force"))
      {
        if (!drawArea.IsDGSMouseInUse && CurrentStep == 2 && string.IsNullOrEmpty(func))
        {
          OnMouseUp(drawArea, drawArea.DcmMng.GetMouseOrMandrelEventArgs(-1));
          okToDestroy = true;
        }
        drawArea.ToggleEvent("end.move");
      }
      else ToolSetFocusLost(drawArea);
      drawArea.LayerMng.SelectConsoleButtonEntity("Menu.500.402", false);
      // Cleared on every cancel so that the next ToolStart runs the full setup again.
      ToolInProgressDGS = false;
      if (okToDestroy) return false;
      SnapCanditates.Clear();
      drawArea.PostCommandReDrawAllConsoleDelay();
      return base.ToolCancel(drawArea, func);
    }

    public override void ToolReDraw(DrawAreaControl drawArea)
    {
      // In DGS MeltaDexOnly mode, new points are always allowed, both on the tool and in the
      // program settings.
      if (drawArea.IsDGSMeltaDexOnly) AllowNewPoint = App.PgmSet.AllowNewPoint = true;
      if (CurrentEntity != null) CurrentEntity.AddNewGuideObject();
      base.ToolReDraw(drawArea);
    }

    public override void ToolSetFocus(DrawAreaControl dac)
    {
      base.ToolSetFocus(dac);
      // When the tool regains focus with a start point already chosen, it resumes at step 2, so
      // the next click places the end point.
      if (clickPointNos[0] > 0)
      {
        Start = false;
        if (CurrentStep == 1 || CurrentStep == -1) CurrentStep = 2;
      }
    }

    public override Boolean SelectEntity(DrawAreaControl drawArea, Entity obj, Boolean select, PointD clickPoint)
    {
      // Selection is passed on and never kept by this tool, hence false.
      RelayObjectSelection(drawArea, obj);
      return false;
    }

    public override Boolean InputChanged(DrawAreaControl drawArea, string[] data)
    {
      FocusOnError = false;
      if (GetInputData(drawArea, data))           
      {
        return true;
      }
      return false;
    }

    public override bool GetInputData(DrawAreaControl drawArea, string[] data)
    {
      Boolean answer = false;
      // data[0] holds the command name, and the fields start at index 1: start point, end point,
      // then the join flag. j is advanced before each field is validated, so in the catch j - 1 is
      // the index of the failing field. For example, a bad end point in data[2] reports 2. Setting
      // j to 99 marks that every field was read.
      int j = 1;

      GetTrackerData();

      try
      {
        PointValidation(drawArea, 0, data[j++], clickPointNos);
        PointValidation(drawArea, 1, data[j++], clickPointNos);

        if (!IsDGS && string.IsNullOrEmpty(Ex)) Join2Points = CommonSettings.CurrentSettings.BooleanValue(data[j++]);

        j = 99;
      }
      catch (Exception e2)
      {
        ToolError(j - 1, e2.Message);
      }
      finally
      {
        if (j >= 99)
        {
          // Rejects a zero-length line where both ends are the same existing point. Equal NEWPOINT
          // values are allowed, because each stands for a point still to be created.
          if (clickPointNos[0] == clickPointNos[1] && clickPointNos[0] > 0 && clickPointNos[0] != App.PgmSet.NEWPOINT)
          {
            answer = false;
          }
          else
          {
            // A line preview is drawn only for form input that carries an end point. Other input
            // is accepted without drawing.
            if (clickPointNos[1] != 0 && data[0].Contains("Input"))
              answer = TrackerDrawLineAtInput(drawArea, clickPointNos[0], clickPointNos[1]);
            else
              answer = true;
          
            if (CurrentStep == 3 && data[0].Contains("Input")) InputSetFocusToControl(1);
          }
        }
      }
      return answer;
    }

    //===========================================
    // retrieves the data that was created by the last action from the DW interface
    public override Boolean NewEntity(DrawAreaControl drawArea, string[] data)
    {
      Boolean answer = false;
      string[] newData = new string[10];

      // "StoreNew" comes from the DGS step-2 mouse-up and uses the tool's own PointData. The old
      // end number then shifts into the start slot so the next line can chain from it.
      if (data[0].Contains("StoreNew"))
      {
        StoreLine(drawArea, "NewLine", PointData);
        clickPointNos[0] = clickPointNos[1];
        clickPointNos[1] = 0;
        CurrentStep = 1;
        if (IsDGS)
        {
          if (IsDGS && Join2Points) CurrentStep = 2;
          else
          {
            ClearClickPointNumbers();
            Start = true;
          }
        }

        if (IsDGS)
        {
          // A DGS mandrel without a mouse ends the tool after each line with a forced cancel.
          if (!drawArea.IsDGSMouseInUse) drawArea.ToolCancel("force");
          else if (!Base.Platform.IsAndroid) drawArea.ViewRefresh();
        }
      }
      else if (data[0].Contains("NewLine") && GetInputData(drawArea, data))
      {
        NewEntityBase point = GetPointEntryData(drawArea, data);
        // The entry asked to move to the toolbar. If new points are allowed the data-entry panel
        // gets focus, otherwise the current action is broken off, and nothing is stored either
        // way.
        if (point.JumpToToolBar)
        {
          if (GetSwitch("05.Allow.New.Points")) drawArea.Owner.SendCommand("PanelDataEntry_Focus");
          else BreakCurrentAction = true;
          return false;
        }

        answer = StoreLine(drawArea, data[0], point);
        if (answer)
        {
          Start = true;  // Start Tool after data is used, in case they hit ok instead of store
          if (ValidInputForm())
          {
            newData[0] = App.PgmSet.IntegerText(clickPointNos[0]);
            newData[1] = App.PgmSet.IntegerText(clickPointNos[1]);
            InputSetData(newData);
            InputSetStoreComplete(true);
            // After a successful form store, the tool restarts from step 1 only if the form
            // reports point-to-point entry as valid. Otherwise it continues from the stored
            // points.
            Start = InputForm.IsValid("IsPointToPoint");
            InputForm.SendCommand("InputForm.StoreEx");

          }
        }
      }
      // This is decided last for both commands and overrides any step set above. For example, a
      // DGS join store that set step 2 ends at step 1 here, because Join2Points is true.
      CurrentStep = (Start || Join2Points) ? 1 : 2;  // Used to set data entry cursor.
      InputSetFocusToControl(false);
      return answer;
    }

    //==========
    private Boolean StoreLine(DrawAreaControl drawArea, string func, NewEntityBase thisPoint)
    {
      Boolean answer = false;
      Boolean add = false;

      // Saves the end number before the store, so a failed store still leaves save pointing at the
      // attempted end.
      save = clickPointNos[1];

      // A line is stored when both numbers are set, or when each unset end has a preview end
      // marked NEWPOINT. For example, {0, 12} with preview start NEWPOINT is stored, but {0, 12}
      // with a preview start that is not NEWPOINT is not.
      if (clickPointNos[0] != 0 && clickPointNos[1] != 0) add = true;
      else 
      {
        if (CurrentEntity != null)
        {
          if (clickPointNos[0] == 0 && clickPointNos[1] == 0)
          {
            if (CurrentEntity.GetPointNo(0) == App.PgmSet.NEWPOINT && CurrentEntity.GetPointNo(1) == App.PgmSet.NEWPOINT) add = true;
          }
          else
          {
            if (clickPointNos[0] == 0 && CurrentEntity.GetPointNo(0) == App.PgmSet.NEWPOINT) add = true;
            if (clickPointNos[1] == 0 && CurrentEntity.GetPointNo(1) == App.PgmSet.NEWPOINT) add = true;
          }
        }
      }

      if (add)
      {
        uint[] point = { clickPointNos[0], clickPointNos[1] };
        PointW[] newpoint = { new PointW(), new PointW() };

        using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), func))
        {
          // CreateNewLine may write newly created point numbers into the point array, which is why
          // save is reread from point[1].
          if (CreateNewLine(drawArea, drawArea.LayerMng, drawArea.MCDMng, point, newpoint, thisPoint))
          {
            save = point[1];
            if (IsDGS) 
            {
              drawArea.PostBackMng.Add(new string[] { "Last.Line", TextXML.CreateName(point) }, true, "New");
              if (drawArea.IsDGSMeltaDexOnly)
              {
                drawArea.LayerMng.CreateStringAutomatically(drawArea, LastEntity.GetPointD(0), LastEntity.GetPointNo(0), CopyClickPointNumbers());
                drawArea.SetSquareCodes();
              }
            }
          }
          else add = false;
          // The transaction is closed with the outcome flag, so a failed CreateNewLine is closed
          // as not added.
          UndoRedoManager.CloseAndUnlock(drawArea.DrawingUnLock(), add);
        }
        if (add)
        {
          if (IsDGS) 
          {
            drawArea.LayerMng.UnSelectAll();
            drawArea.CommandRefreshAnnotation();
          }
          TrackerReset(drawArea);
          // A completed line that is not being chained also clears the remembered last point.
          if (Start) ClearLastPointData();
          Tool.ClearStatusMessage(drawArea);
          if (!IsDGS) drawArea.PostCommandReDrawAllDelay();
          answer = true;
        }
        else
        {
          DisplayMessage(drawArea, "mc.Error.LineNotValid", -1, ref add);
        }
       }
      else
      {
        TrackerReset(drawArea);
        // With only an end point known, the store is marked complete and the tool waits for a
        // start point instead of restarting.
        if (clickPointNos[0] == 0 && clickPointNos[1] != 0)
        {
          InputSetStoreComplete(true);
          Start = false;
        }
        else Start = true;
      }

      if (IsDGS)
      {
        if (Join2Points)
        {
          drawArea.PostCommandReDrawAllDelay();
          // For chained DGS lines, the last end number becomes the next start.
          clickPointNos[0] = save;
        }
        else drawArea.PostCommandReDrawAllDelay();
      }

      return answer;
    }

    public override void TrackerReset(DrawAreaControl drawArea)
    {
      // The preview entity is destroyed on every reset, so a new one has to be created on the next
      // mouse event.
      DestroyCurrentEntity();
      TrackerClearGuideEntities(drawArea);
      if (IsDGS) Tracker.TrackerReset(drawArea);
      base.TrackerReset(drawArea);
    }

    public override void TrackerUpdate(DrawAreaControl drawArea, int handle, PointD clickPoint, UInt32 snapptno, Boolean select)
    {
      // Both current point numbers go to the line tracker, so the preview runs from the chosen
      // start to the snapped position.
      base.TrackerDrawLine(drawArea, handle, clickPoint, snapptno, select, clickPointNos[0], clickPointNos[1]);
    }

    //================== run DrawArea commands

    public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
    {
      if (IsDGS)
      {
        // Only mouse or mandrel events are handled in DGS mode. The step comes from the tool state
        // instead of the form: a pending join continues at step 2, and a missing preview or
        // preview start returns to step 1.
        if (StopDGSClick) return;
        if (!drawArea.IsDGSMouseInUse && !e.IsDGSMandrel) return;
        if (save != 0 && Join2Points)
        {
          CurrentStep = 2;
        }
        else if (CurrentEntity == null || CurrentEntity.GetPointNo(Tool.LINE_FROM) == 0)
        {
          CurrentStep = 1;
        }
        else
        {
          CurrentStep = 2;
          CurrentEntity.Deleted = false;
          // Without a mouse, only one end-point click is taken until the tool restarts.
          if (!drawArea.IsDGSMouseInUse) StopDGSClick = true;
        }
      }
      else SetCurrentEditControl(2, true);

      PointD clickPoint = drawArea.BackTrackOnMouseUpD(e.Location, e.IsMouseDown);
      PointI screenPoint = drawArea.BackTrackOnMouseUp(e.Location, e.IsMouseDown);
      string[] newData = new string[12];
      Boolean escape = false;

      snapResult.Clear(clickPoint, GetSwitch("25.Ortho.Lock"));

      // point:point steps....
      if (CurrentStep == 1)
      {
        // -1 means no point has been accepted yet. The later checks use it to decide between
        // moving to step 2 and reporting an error.
        InputDataKey = -1;
        clickPointNos[0] = SnapGuidePoint(drawArea, screenPoint, snapResult, false);
        if (clickPointNos[0] == 0 && IsNewPointSelected(drawArea)) FindSnapFirstPoint(drawArea, snapResult);
        // In "Segment" mode, a click that misses every point can pick an existing line instead.
        // Its two ends become both points, ordered by CheckDirection against the click, and the
        // tool goes straight to step 2.
        if (NoPointSelected(clickPointNos[0]) && Ex == "Segment")
        {
          Entity entity;
          entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
          if (entity != null)
          {
            clickPointNos[0] = entity.GetPointNo(0);
            clickPointNos[1] = entity.GetPointNo(1);
            Start = false;
            InputDataKey = CurrentStep = 2;
            CheckDirection(drawArea, clickPoint, ref clickPointNos[0], ref clickPointNos[1]);
            newData[0] = App.PgmSet.IntegerText(clickPointNos[0]);
            newData[1] = App.PgmSet.IntegerText(clickPointNos[1]);
            escape = true;
          }
        }
        if (InputDataKey == -1 && ValidOrNewPointSelected(drawArea, clickPointNos[0]))
        {
          // A new point, numbered 0, takes the snapped click coordinates. The preview is reset and
          // redrawn from there, and a cross marks new points and every DGS start.
          if (clickPointNos[0] == 0) clickPoint = SnapClickPoint(drawArea, snapResult);
          startPoint.Copy(snapResult.ClickPoint);
          TrackerReset(drawArea);
          TrackerUpdate(drawArea, CurrentStep, snapResult.ClickPoint, clickPointNos[0]);
          if (clickPointNos[0] == 0 || IsDGS) TrackerDrawCross(drawArea, snapResult.ClickPoint, null, true);
          CurrentStep = InputDataKey = 2;
          Start = false;
          newData[0] = App.PgmSet.IntegerText(clickPointNos[0]);
        }
        if (NoValidOrNewPointSelected(drawArea, clickPointNos[0])) InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound", -1, ref RefreshInputForm);
        if (ValidInputForm() && !IsDGS && !BreakCurrentAction) 
        {
          if (InputDataKey > -1)
          {
            InputSetData(newData);
            if (escape && Ex == "Segment") NextStep();
          }
          InputSetFocusToControl(false);
        }
        drawArea.ViewRefresh();
      }
      else if (CurrentStep == 2)
      {
        if (CurrentEntity == null) 
        {
          Start = false;
          TrackerCreateCurrentEntity(drawArea, screenPoint);
        }
        // If no guide point snaps, FindSnapSecondPoint searches for the end using the start
        // number.
        clickPointNos[1] = SnapGuidePoint(drawArea, screenPoint, snapResult, false);
        if (clickPointNos[1] == 0) FindSnapSecondPoint(drawArea, clickPointNos[0], screenPoint, snapResult);
        if (ValidOrNewPointSelected(drawArea, clickPointNos[1]))
        {
          TrackerUpdate(drawArea, CurrentStep, snapResult.ClickPoint, clickPointNos[1]);
        }
        if (NoValidOrNewPointSelected(drawArea, clickPointNos[1])) 
        {
          InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound", -1, ref RefreshInputForm);
          // If the error asked for a form refresh, the preview is destroyed so it does not linger.
          if (RefreshInputForm) DestroyCurrentEntity();
        }
        if (IsDGS)
        {
          // DGS stores through the posted "StoreNew" command handled in NewEntity. startPoint
          // moves to this click so the next preview begins here.
          PostCommand(drawArea, "StoreNew");
          startPoint.Copy(snapResult.ClickPoint);
        }
        else
        {
          if (ValidInputForm() && InputDataKey > -1)
          {
            newData[0] = App.PgmSet.IntegerText(clickPointNos[0]);
            newData[1] = App.PgmSet.IntegerText(clickPointNos[1]);
            InputSetData(newData);
            InputSetStoreComplete(true);
            // A plain line with no Ex tells the form to store. Other modes advance to their next
            // form step instead.
            if (string.IsNullOrEmpty(Ex))
            {
              InputForm.SendCommand("InputForm.Store");
              startPoint.Copy(snapResult.ClickPoint);
            }
            else
            {
              Start = NextStep();
              InputSetFocusToControl(false);
            }
          }
        }
      }
      else if (CurrentStep == 3)
      {
        UInt32 pt;
        double brg = 0, dst = 0;

        pt = SnapGuidePoint(drawArea, screenPoint, snapResult, false);
        if (!BreakCurrentAction)
        {
          GetSnapWorldCoordinates(drawArea, pt, snapResult.ClickPoint, ref brg, ref dst);
          if (Ex == "Segment")
          {
            Entity entity;
            entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
            if (entity != null)
            {
              // With the distance-snap switch on, the length between the picked line's two ends,
              // computed by polar, fills data field 2, and field 3 is sent as "null". Otherwise
              // the line's ends are taken as the new start and end, as in step 1.
              if (GetSwitch("10.Distance.Snap"))
              {
                MCfilept pprev = drawArea.mcd.GetFilePoint(entity.GetPointNo(0));
                MCfilept pnext = drawArea.mcd.GetFilePoint(entity.GetPointNo(1));
                if (pnext != null && pprev != null)
                {
                  double Azimuth = 0;
                  double Distance = 0;
                  GeometryTools.polar(pprev, pnext, ref Azimuth, ref Distance);
                  newData[2] = App.PgmSet.DistanceTextLong(Distance);
                  newData[3] = "null";
                  if (ValidInputForm()) InputSetDataAndFocus(newData, CurrentStep, -1);
                }
              }
              else
              {
                clickPointNos[0] = entity.GetPointNo(0);
                clickPointNos[1] = entity.GetPointNo(1);
                Start = false;
                InputDataKey = CurrentStep = 2;
                CheckDirection(drawArea, snapResult.ClickPoint, ref clickPointNos[0], ref clickPointNos[1]);
                newData[0] = App.PgmSet.IntegerText(clickPointNos[0]);
                newData[1] = App.PgmSet.IntegerText(clickPointNos[1]);
                NextStep();
                if (ValidInputForm()) InputSetDataAndFocus(newData, CurrentStep, -1);
              }
            }
          }
        }
      }
      ActivateInputForm(drawArea);
    }

    public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
    {
      if (BreakCurrentAction) return;
      if (IsDGS)
      {
        // DGS derives the step from state: no preview and no start point means step 1, anything
        // else step 2.
        if (CurrentEntity == null && clickPointNos[0] == 0) CurrentStep = 1;
        else CurrentStep = 2;

        if (!drawArea.IsDGSMouseInUse && !e.IsDGSMandrel)
        {
          base.OnMouseMove(drawArea, e);
          return;
        }

        // Without a mandrel event, DGS previews only while the button is down. Other moves just
        // reach the base handler.
        if (!e.IsMouseDown && !e.IsDGSMandrel)
        {
          base.OnMouseMove(drawArea, e);
          return;
        }
      }
      else CurrentStep = CurrentEditControl();

      PointD clickPoint = drawArea.BackTrackMouseD(e.Location, e.IsMouseUsed, !e.IsMouseDown);
      PointI screenPoint = drawArea.BackTrackMouse(e.Location, e.IsMouseUsed, !e.IsMouseDown);

      snapResult.Clear(clickPoint, Tracker, GetSwitch("25.Ortho.Lock"));

      bool handled = false;
      // Step 2 and steps above 3 follow the pointer with a line preview, except in "BrgInt" mode.
      // A refresh-only move does not rebuild the preview.
      if (CurrentStep == 2 || CurrentStep > 3)
      {
        if (Ex != "BrgInt")
        {
          if (IsDGS && !e.IsMouseDown && e.IsMouseUsed)
          {
            base.OnMouseMove(drawArea, e);
            return;
          }
          if (!e.IsMouseRefreshOnly)
          {
            TrackerCreateCurrentEntity(drawArea, screenPoint);
            // Looks for a snapped end only while the pair is incomplete or degenerate. For
            // example, {5, 5} still searches.
            if (clickPointNos[0] == 0 || clickPointNos[1] == 0 || clickPointNos[0] == clickPointNos[1]) 
              FindSnapSecondPoint(drawArea, clickPointNos[0], screenPoint, snapResult);
          }
          if (IsDGS) drawArea.DgsMng.SetReadoutQDXYZ(snapResult.ClickPoint);
          handled = true;
        }
      }
      if (!handled && CurrentStep == 3)
      {
        // In "Traverse" and "Angle" modes, step 3 keeps the tracker anchored at startPoint.
        if (Ex == "Traverse" || Ex == "Angle")
        {
          TrackerUpdate(drawArea, 3, startPoint, clickPointNos[0], false);
          SnapGuidePoint(drawArea, screenPoint, snapResult);
          handled = true;
        }
      }

      if (!handled)
      {
        if (!e.IsMouseRefreshOnly)
        {
          TrackerCreateCurrentEntity(drawArea, screenPoint);
          // set start point
          if (IsDGS)
          {
            // DGS snaps the start to a guide point and falls back to a new-point snap only when
            // new points are allowed.
            if (SnapGuidePoint(drawArea, screenPoint, snapResult) == 0 && AllowNewPoint)
              FindSnapFirstPoint(drawArea, snapResult);
          }
          else
          {
            if (IsNewPointSelected(drawArea)) FindSnapFirstPoint(drawArea, snapResult);
            if (clickPointNos[0] == 0 || clickPointNos[1] == 0 || clickPointNos[0] == clickPointNos[1]) SnapGuidePoint(drawArea, screenPoint, snapResult);
          }
        }
        if (IsDGS)
        {
          // Feeds the snapped X and Y to the DGS readouts. In this branch, Z is not set here.
          drawArea.DgsMng.DGSReadoutQDX = snapResult.ClickPoint.X;
          drawArea.DgsMng.DGSReadoutQDY = snapResult.ClickPoint.Y;
        }
      }
      base.OnMouseMove(drawArea, e);
    }

    //==========================================
    protected void TrackerCreateCurrentEntity(DrawAreaControl drawArea, PointI screenPoint)
    {
      // A rubber-band line is drawn only once a start point exists and there is no live preview,
      // or it was marked deleted. TrackerDrawLineMouseMove updates endPoint by reference, and the
      // cross is then drawn at that end.
      if (!Start)
      {
        if (CurrentEntity == null || CurrentEntity.Deleted)
        {
          PointD endPoint = new PointD(startPoint);
          TrackerDrawLineMouseMove(drawArea, screenPoint, ref endPoint, clickPointNos[0], clickPointNos[1]);
          TrackerDrawCross(drawArea, endPoint, null, false);
        }
      }
      // The guide manager is updated on every call, whether or not a new preview was drawn.
      drawArea.GuideMng.AddOrUpdateEntity(CurrentEntity);
    }
  }
}
