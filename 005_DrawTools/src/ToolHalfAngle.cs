/*
 * Creates half-angle lines offset to the left and/or right from three picked points. The fields
 * are the left offset, the right offset and three point numbers. Mouse clicks fill them,
 * GetInputData validates them, and NewEntity builds the lines in one undo transaction through
 * PointEntryHalfAngle. The PointEntryHalfAngle of the last store is kept to seed the next one
 * until the tool restarts or the input is cleared. Mouse moves draw a rubber-band line from the
 * last picked point.
 */
using System;

using File_MCD;

using JaltaRa;
using DrawTools.App;

using ControlBase.CaldeLin;


namespace DrawTools
{
   class ToolHalfAngle : ToolLine
   {
      /// <summary>
      /// Offsets for the left and right side. A zero offset skips that side, and both zero blocks
      /// the store.
      /// </summary>
      double offsetLeft;
      double offsetRight;
      /// <summary>
      /// Last snapped point number, the start of the mouse-move preview line.
      /// </summary>
      uint lastPointHalfAngle;
      /// <summary>
      /// World position of the last point click, where the preview line starts.
      /// </summary>
      PointD trackerStartPoint = new PointD();

      /// <summary>
      /// Half-angle data from the previous store; its coordinate details seed the next store.
      /// </summary>
      PointEntryHalfAngle currentPointHalfAngleData = null;

      public ToolHalfAngle(AppManager Appin)
         : base(Appin)
      {
      }
      public ToolHalfAngle(AppManager Appin, string data, int type)
         : base(Appin)
      {
         Ex = data;
         ToolType = type;
      }

      public override void Initial()
      {
         base.Initial();
         // Steps 1 and 2 are the left and right offsets, steps 3 to 5 the three points.
         Steps = 5;
         ValidClickPoints = 3;
         AddFirstMenuName("Draw.HalfAngle");
         UseExtendedDataEntry = true;
         AllowObjectSelectionMenu = true;
      }

      public override void ToolStart(string func, DrawAreaControl drawArea)
      {
         base.ToolStart(func, drawArea);
         PointData.DefaultCode = "HALFANG";
         currentPointHalfAngleData = null;
         if (!ValidInputForm())
            InputForm = drawArea.FormFactory.CreateForm(ToolType);
         InputShow();
         if (Switches.Count == 0)
         {
            AddFormSwitch(drawArea, "07.Auto.Store");
			AddFormSwitch(drawArea, "50.Enter.Point.Attributes");
         }
         ToolSetFocus(drawArea);
      }

      public override bool ClearInput(DrawAreaControl drawArea, string[] data)
      {
         base.ClearInput(drawArea, data);
         drawArea.LayerMng.UnSelectAll();
         drawArea.PostCommandRebuild();
         currentPointHalfAngleData = null;
         return false;
      }

      public override bool GetInputData(DrawAreaControl drawArea, string[] data)
      {
         bool Done = false;
         // i advances with each read, so after an exception ToolError gets the failing field's
         // index; 99 marks a full parse.
         int i = 1;

         try
         {
			 offsetLeft = App.PgmSet.DistanceValue(data[i++]);
			 offsetRight = App.PgmSet.DistanceValue(data[i++]);
			 clickPointNos[0] = PointValidation(drawArea, 0, data[i++]);
			 clickPointNos[1] = PointValidation(drawArea, 1, data[i++]);
			 clickPointNos[2] = PointValidation(drawArea, 2, data[i++]);
			 i = 99;
         }
         catch (Exception ex)
         {
            ToolError(i - 1, ex.Message);
         }
         finally
         {
            if (i >= 99)
            {
               Done = true;
               for (int c = 0; c < ValidClickPoints; ++c)
               {
                  if (clickPointNos[c] == 0)
                     Done = false;
               }
               // All three points must be set and at least one offset must be non-zero.
               if (SurveyMaths.iszero(offsetLeft) && SurveyMaths.iszero(offsetRight))
                   Done = false;
            }
         }

         return Done;
      }


      // This is called when the new entity is to be created
      public override bool NewEntity(DrawAreaControl drawArea, string[] data)
      {
         System.Boolean Done = false;
         string[] s = new string[10];

         if (data[0].Contains("NewLine") && GetInputData(drawArea, data))
         {
            if (!SurveyMaths.iszero(offsetLeft) || !SurveyMaths.iszero(offsetRight))
            {
               NewEntityBase thisPoint = GetPointEntryData(drawArea, data);
               if (thisPoint.JumpToToolBar)
                   return false;

               PointEntryHalfAngle halfAngleData = new PointEntryHalfAngle(thisPoint);

               // Chains stores: coordinate details come from the previous half-angle when there is
               // one.
               if(currentPointHalfAngleData != null)
                   halfAngleData.GetCoordDetails(currentPointHalfAngleData);
               currentPointHalfAngleData = halfAngleData;

               // SetPointDetails must accept the three points, otherwise nothing is stored and
               // false is returned.
               if (halfAngleData.SetPointDetails(drawArea, clickPointNos))
               {
                   // The flag is set unless the toolbar is used.
                   if(!thisPoint.UseToolBar)
                       thisPoint.ArcCentrePointOrSkipHeight = true;

                   using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), data[0]))
                    {
                        // Each non-zero offset builds one line. The side is set and step 1 runs;
                        // if it succeeds, step 2 runs with a point found or added at newte, newtn.
                        if(!SurveyMaths.iszero(offsetLeft))
						{
							halfAngleData.SetOffset(Tool.LEFT, offsetLeft);
							bool foundIntersection = false;
							if(halfAngleData.CreateHalfAngleEntityStep1(drawArea, null, ref foundIntersection))
								halfAngleData.CreateHalfAngleEntityStep2(drawArea, null, FindAddNewWorldPoint(drawArea, drawArea.MCDMng, halfAngleData.newte, halfAngleData.newtn, halfAngleData, 0), foundIntersection);
						}
                        if(!SurveyMaths.iszero(offsetRight))
						{
							halfAngleData.SetOffset(Tool.RIGHT, offsetRight);
							bool foundIntersection = false;
							if(halfAngleData.CreateHalfAngleEntityStep1(drawArea, null, ref foundIntersection))
								halfAngleData.CreateHalfAngleEntityStep2(drawArea, null, FindAddNewWorldPoint(drawArea, drawArea.MCDMng, halfAngleData.newte, halfAngleData.newtn, halfAngleData, 0), foundIntersection);
						}
                        UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                    }
                    // With step 5, fields 2 and 3 get the second and third points and field 4 gets
                    // "null". The next half angle therefore starts from the last two points.
                    CurrentStep = 5;
                    if (ValidInputForm())
                    {
                        // No store when last is set
                        s[CurrentStep - 3] = App.PgmSet.IntegerText(clickPointNos[1]);
                        s[CurrentStep - 2] = App.PgmSet.IntegerText(clickPointNos[2]);
                        s[CurrentStep - 1] = "null";
                        InputSetStoreComplete(true);
                        InputSetData(s);
                        InputSetFocusToControl(false);
                    }
                    drawArea.PostCommandReDrawAllDelay();
                    ClearStatusMessage(drawArea);
                    Done = true;
                }
            }
         }
         return Done;
      }


      public override Boolean SelectEntity(DrawAreaControl drawArea, Entity obj, bool select, PointD clickPoint)
      {
         bool Done = false;
         RelayObjectSelection(drawArea, obj);
         return Done;
      }


      public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
      {
         //Mouse e location should be world coord
         PointD clickedPoint = drawArea.BackTrackMouseD(e.Location);
         PointI screenPoint = new PointI(e.Location);
         uint snappt = 0;
         string[] clickData = new string[10];
         SetCurrentEditControl(-1, true);
         // Steps 1 and 2 take an offset from a picked line: CheckDirection returns it in radius,
         // and it is written to that step's field. The line's end points go into clickPointNos 0
         // and 1.
         if (CurrentStep == 1 || CurrentStep == 2)
         {
            Entity obj = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
            if (obj != null)
            {
               double offset = 0.0;
               double radius = 0.0;
               clickPointNos[0] = obj.GetPointNo(0);
               clickPointNos[1] = obj.GetPointNo(1);
               CheckDirection(drawArea, clickedPoint, ref clickPointNos[0], ref clickPointNos[1], ref offset, ref radius);
               clickData[CurrentStep - 1] = App.PgmSet.DistanceTextLong(radius);
               InputDataKey = 0;
            }
         }
         else if (CurrentStep == 3 || CurrentStep == 4 || CurrentStep == 5)
         {
            snappt = SnapGuidePoint(drawArea, screenPoint, ref clickedPoint, false);
			if (!BreakCurrentAction)
			{
				if (snappt == 0)
					InputDataKey = DisplayMessage(drawArea, "mc.Error.PointNotFound");
				else
				{
					// Picking the first point clears the point numbers so a fresh set starts.
					if (CurrentStep == 3)
						ClearClickPointNumbers();
					DestroyCurrentEntity();
					// Both the click position and the point number feed the mouse-move preview.
					trackerStartPoint.Copy(clickedPoint);
					lastPointHalfAngle = snappt;
					clickData[CurrentStep - 1] = App.PgmSet.IntegerText(snappt);
					InputDataKey = 0;
				}
			}
		 }
		 // An interrupted action only clears the break flag.
		 if (!BreakCurrentAction)
		 {
			if (ValidInputForm() && InputDataKey > -1)
			{
				InputSetData(clickData);
				if (!ToolAutoStore(drawArea))
				   NextStep();
				InputSetFocusToControl(false);
			}
		 }
		 else
			BreakCurrentAction = false;
         
      }

      public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
      {
         SnapGrid = SnapTypeAllowed.NoSnap;
         //Mouse e location should be world coord
         PointD clickedPoint = drawArea.BackTrackMouseD(e.Location);
         PointI screenPoint = new PointI(e.Location);
         CurrentStep = CurrentEditControl();
         // At step 3 the point numbers are cleared on each move. Start is set false, which lets
         // TrackerCreateCurrentEntity draw the preview at later steps.
         if (CurrentStep == 3)
         {
            ClearClickPointNumbers();
            SnapGuidePoint(drawArea, screenPoint, ref clickedPoint);
            Start = false;
         }
         else if (CurrentStep > 3)
         {
            snapResult.Clear(clickedPoint, Tracker, GetSwitch("25.Ortho.Lock"));

            // Refresh-only mouse events skip rebuilding the preview.
            if (!e.IsMouseRefreshOnly)
            {
               TrackerCreateCurrentEntity(drawArea, lastPointHalfAngle, screenPoint);

               FindSnapSecondPoint(drawArea, lastPointHalfAngle, screenPoint, snapResult);
            }
         }
         drawArea.ViewRefresh();
      }

      //Adds a new entity when the mouse moves, and updates it if one already exists.
      protected void TrackerCreateCurrentEntity(DrawAreaControl drawArea, uint Point, PointI screenPoint)
      {
         // A new preview line, with a cross at its start, is made only when Start is false and no
         // live entity exists. The current entity is handed to the guide manager either way.
         if (!Start)
            if (CurrentEntity == null || CurrentEntity.Deleted)
            {
               PointD trackStart = new PointD(trackerStartPoint);
               TrackerDrawLineMouseMove(drawArea, screenPoint, ref trackStart, Point, 0);
               TrackerDrawCross(drawArea, trackStart);
            }
        drawArea.GuideMng.AddOrUpdateEntity(CurrentEntity);
      }
   }
}
