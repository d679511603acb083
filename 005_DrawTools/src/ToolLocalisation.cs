/*
 * Computes a localisation from pairs of point numbers entered in the input form's table, then
 * applies it to the drawing. Clicks snap to file points and fill the two point fields.
 * GetInputData reads the form and calls DataComplete, which checks every table row, needs at least
 * four existing points and runs the LocalisationManager to get swing and scale. When the data is
 * complete, the shared matrix takes that rotation and scale and matrixValid is set. NewEntity
 * transforms entities only on a "StoreNew" command, and only when GetInputData succeeds and
 * matrixValid is true.
 */
using Base;
using ControlBase;
using File_MCD;
using ResourcesBase;
using JaltaRa;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Base.Drawing;

namespace DrawTools
{

  class ToolLocalisation : ToolStringBase
  {
    /// <summary>
    /// Set true when ToolStart creates a form for "Localisation"; GetInputData later keeps it true
    /// only while no first point number has been clicked.
    /// </summary>
    bool pathSearch = false;

    /// <summary>
    /// Shared transform that GetInputData loads with the computed swing and scale and NewEntity
    /// passes to TransformEntities.
    /// </summary>
    MatrixManager matrix = Base.Platform.GetMatrixManager();
    PointD lastClickPoint = new PointD();
    /// <summary>
    /// Read from data[4]; DataComplete runs the calculation only when it is "results" or "store".
    /// </summary>
    string input_function = "";

    /// <summary>
    /// Read from data[5]; passed both to the LocalisationManager and to TransformEntities.
    /// </summary>
    private bool unityScale;
    /// <summary>
    /// Result of the last completed check in GetInputData; NewEntity will not transform while it is
    /// false.
    /// </summary>
    private bool matrixValid;
    /// <summary>
    /// Holds the loaded point pairs and the computed coordinates, swing and scale between
    /// DataComplete and GetInputData.
    /// </summary>
    LocalisationManager locMng = new LocalisationManager();

    public ToolLocalisation(App.AppManager Appin, string data, int type)
        : base(Appin)
    {
      Ex = data;
      ToolType = type;
      Initial();
    }

    public override void Initial()
    {

      // Step 1 waits for a click, and steps 2 and 3 fill the first and second point (see
      // OnMouseUp); snapping is to points only.
      Steps = 3;
      AddFirstMenuName("Localisation");
      SnapPoint = SnapTypeAllowed.PointSnap;
      SnapGrid = SnapTypeAllowed.NoSnap;
      AllowNewPoint = false;
      AllowObjectSelectionMenu = true;
      ValidClickPoints = 2;
      base.Initial();

    }

    public override void ToolStart(string func, DrawAreaControl drawArea)
    {
      base.ToolStart(func, drawArea);
      // A non-empty function string replaces the constructor's, so it decides whether a form is
      // created below.
      if (!string.IsNullOrEmpty(func)) Ex = func;
      insertEast = 0;
      insertNorth = 0;
      lastarea = 0;
      calcs.Clear();
      PathData.Clear();

      bool recalc = true;

      // Only the plain "Localisation" function creates a form here; it starts with Store locked
      // and is given the current document's full file name as "Path".
      if (Ex == "Localisation")
        if (!ValidInputForm())
        {
          InputForm = drawArea.FormFactory.CreateForm(ToolType, Ex);

          InputForm.SendCommand("InputForm.StoreLocked.True");
          InputForm.SendCommand("InputForm.LockActive.True");
          InputForm.SendCommand("InputForm.HandleMessages.True");
          InputForm.SetExtraData("Path", drawArea.DocMng.GetValidFullFileName());
          pathSearch = true;
        }

      if (ValidInputForm())
      {
        // Function 1 is chosen when the function name contains "Modify", otherwise 0.
        InputForm.SetExtraData("CurrentFunction." + (Ex.Contains("Modify") ? "1" : "0"));
        InputShow();
        // Switches are added only the first time, so restarting the tool does not add them twice.
        if (Switches.Count == 0)
        {
          AddFormSwitch(drawArea, "05.Clear.Entries", false, true);
          AddFormSwitch(drawArea, "10.Create.Attributes", false, true);
          AddFormSwitch(drawArea, "20.Update.Attributes", false, true);
          AddFormSwitch(drawArea, "50.Clear.Attributes", false, true);
        }

        base.ToolSetFocus(drawArea);
        NewInternalLayer = null;
        if (recalc)
        {
          InputForm.SendCommand("InputForm.RefreshInput");
        }
        else
        {
          InputSetFocusToControl(1);
        }

      }
    }

    public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
    {
      bool checkchange = base.ToggleSwitch(drawArea, data);

      // Statistics are recomputed and the view redrawn only when the switch data contains
      // "whatever"; other toggles just return the base result.
      if (ValidInputForm() && data.Contains("whatever"))
      {
        string[] results = new string[32];
        UpdateStatistics(drawArea, false, results);
        drawArea.ReDrawAll();
      }
      return checkchange;
    }

    public override bool ToolCancel(DrawAreaControl drawArea)
    {
      base.ToolCancel(drawArea);
      if (CurrentEntity != null)
      {
        drawArea.ReDrawAllSmall();
      }
      ToolSetFocusLost(drawArea);
      drawArea.StatusMessage();
      return true;
    }

    /// <summary>
    /// Clears the selection and relocks Store, so the data must pass the checks again before
    /// storing; it returns false.
    /// </summary>
    public override bool ClearInput(DrawAreaControl drawArea, string[] data)
    {
      base.ClearInput(drawArea, data);
      drawArea.LayerMng.UnSelectAll();
      drawArea.ReDrawAll();

      if (ValidInputForm())
      {
        InputForm.SendCommand("InputForm.StoreLocked.True");
        InputForm.SendCommand("InputForm.Invalidate");
        InputSetFocusToControl(false);
      }
      return false;
    }

    public override void ToolSetFocus(DrawAreaControl dac)
    {
      base.ToolSetFocus(dac);
      Start = true;
    }

    public override void ToolSetFocusLost(DrawAreaControl dac)
    {
      base.ToolSetFocusLost(dac);
      // Removes the guide line made by LoadPointAndTracker when the tool loses focus.
      DestroyCurrentEntity();
    }

    /// <summary>
    /// Reads name, first point, second point, function and unity flag from data[1] to data[5].
    /// Reaching dataIndex 99 marks a full read, and only then does the finally block check the
    /// table. It returns true whenever the read succeeds with a valid form, even if the data is
    /// incomplete, so callers must also check matrixValid.
    /// </summary>
    public override bool GetInputData(DrawAreaControl drawArea, string[] data)
    {
      bool ret = false;
      bool zerotest = false;

      int dataIndex = 1;
      try
      {
        input_name = data[dataIndex++];
        if (!string.IsNullOrEmpty(input_name))
        {
          if (CommonSettings.CStools.SetValidName(ref input_name) == false)
          {
            ToolError(1, PDN_Resources.GetString("mc.Error.Name.Invalid.Text"));
          }
        }
        pts[0] = PointValidation(drawArea, 0, data[dataIndex++]);
        pts[1] = PointValidation(drawArea, 1, data[dataIndex++]);
        input_function = data[dataIndex++];

        unityScale = CommonSettings.CStools.IsTrue(data[dataIndex++]);

        // Both point fields zero resets the insert offsets and skips the table check below.
        if (pts[0] == 0 && pts[1] == 0)
        {
          zerotest = true;
          insertEast = saveInsertEast = 0;
          insertNorth = saveInsertNorth = 0;
        }

        dataIndex = 99;
      }
      catch (Exception ex)
      {
        if (ValidInputForm())
        {
          InputForm.SendCommand("InputForm.StoreLocked.True");
        }

        // The failing field's post-increment has already run, so dataIndex - 1 is its position: a
        // bad second point read from data[3] leaves dataIndex 4 and reports 3.
        ToolError(dataIndex - 1, ex.Message);
      }
      finally
      {
        if (dataIndex >= 99)
        {
          if (ValidInputForm())
          {
            ret = clickPointNos[0] != 0;
            pathSearch = !(ret);
            bool diffpts = false;
            // Work is redone only when a point field differs from priorpts or the form reports
            // StoreLocked.
            for (int i = 0; i < pts.Length; i++)
            {
              if (pts[i] != priorpts[i])
                diffpts = true;
            }
            bool change = InputForm.IsValid("StoreLocked");
            if (diffpts || change)
            {
              bool allin = true;
              InputForm.SendCommand("InputForm.StoreLocked.True");
              // A null reply from CheckTableData counts as incomplete data; the error is reported
              // except while the user is typing (data[0] "InputChanged").
              if (!allin || InputForm.SendCommand("InputForm.CheckTableData") == null)
              {
                allin = false;
                if (data[0] != "InputChanged")
                {
                  FocusOnError = false;
                  ToolError(5, "Not Enough Data for Calculations");
                }
              }
              // The ternary binds last, so this is (zerotest || DataComplete(...)); with both
              // points zero, DataComplete is not called and the data counts as valid.
              bool valid = zerotest || DataComplete(drawArea, allin) ? true : false;

              InputForm.SendCommand("InputForm.StoreLocked." + (valid ? "False" : "True"));
              matrixValid = valid;

              if (valid)
              {
                // Passes the grid and local easting and northing from the localisation with its
                // swing and scale.
                matrix.SetRotationAndScale(new double[] { locMng.GCE, locMng.GCN, locMng.LCE, locMng.LCN }, locMng.Swing, locMng.Scale);

                double rot = locMng.Swing;
                double sc = locMng.Scale;
                // calc_transform takes rotation and scale by reference; its return is kept as
                // tscale, and the possibly changed rotation is stored before a second call with
                // the updated values.
                matrix.tscale = matrix.calc_transform(ref rot, ref sc);
                matrix.rotation = rot;
                matrix.calc_transform(ref rot, ref sc);
              }

              InputSetFocusToControl(false);
            }

            ret = true;
          }
        }
      }
      // With both points zero, the tool returns to step 1 and its guide trackers are removed.
      if (zerotest)
      {
        CurrentStep = 1;
        InputSetFocusToControl(true);
        TrackerClearGuideEntities(drawArea);
        TrackerDestroy();
      }
      return ret;
    }

    public override bool NewEntity(DrawAreaControl drawArea, string[] data)
    {
      bool ret = false;
      int count = 0;

      // Only "StoreNew" transforms, and it re-reads the form first so the matrix and matrixValid
      // match the current data.
      if (data[0] == "StoreNew")
      {
        if (GetInputData(drawArea, data) && matrixValid)
          count = TransformEntities(drawArea, matrix, "Localisation", unityScale, false, locMng.ShiftH);
      }

      // A zero count, including invalid data or another command, leaves the form open with Store
      // locked and shows the selection-not-found message.
      if (count > 0)
      {
        drawArea.PostCommandRebuild();
        if (ValidInputForm())
          InputForm.Close();
        ret = true;
      }
      else
      {
        if (ValidInputForm())
          InputForm.SendCommand("InputForm.StoreLocked.True");
        DisplayMessage(drawArea, "mc.Error.SelectionNotFound");
      }

      return ret;
    }

    /// <summary>
    /// Marks each table row in a status column and counts usable points, returning true only with
    /// at least four points and no errors. When the function is "results" or "store" and there are
    /// no errors, it also runs the localisation and writes the per-row results back to the form.
    /// </summary>
    bool DataComplete(DrawAreaControl drawArea, bool allin)
    {
      bool processing = input_function == "results" || input_function == "store";
      int errcount = 0;

      if (!allin || !ValidInputForm())
        return false;

      double gridE = 0;
      double gridN = 0;
      int pointcount = 0;
      SortedList<uint, uint> testPointList = new SortedList<uint, uint>();

      int lastGoodRowIndex = 0;
      List<string> InputValues = new List<string>();
      List<string> CheckString = new List<string>();

      DataTable dt = InputGetDataTable(null);
      foreach (DataRow dr in dt.Rows)
      {
        if (dr.RowState == DataRowState.Detached || dr.RowState == DataRowState.Deleted || dr.ItemArray == null)
          continue;

        string[] results = new string[dr.ItemArray.Length];

        bool ret = this.App.PgmSet.ParseDataRecord(dt, dr, results, ref gridE, ref gridN);
        if (ret)
        {
          // A row is used only when both point columns are filled and neither is ".".
          bool testpoints = !string.IsNullOrEmpty(results[0]) && results[0] != "." && !string.IsNullOrEmpty(results[1]) && results[1] != ".";
          if (testpoints)
          {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < results.Length; i++)
              if (i < 4)
              {
                if (sb.Length > 0) sb.Append("\t");
                sb.Append(results[i]);
              }
            InputValues.Add(sb.ToString());
            // CheckString stays parallel to InputValues, so index i is the same row in both and in
            // the strings later passed to LoadPoints.
            CheckString.Add("");
            lastGoodRowIndex = CheckString.Count - 1;

            // A numbered row takes part only when its third or fourth column is true; otherwise it
            // is marked "Skipped...".
            bool testtrue = Utility.IsTrue(results[2]) || Utility.IsTrue(results[3]);
            uint[] datanos = new uint[] { Utility.ToUInt32(results[0]), Utility.ToUInt32(results[1]) };
            if (datanos[0] != 0 || datanos[1] != 0)
            {
              if (testpoints && !testtrue)
                CheckString[lastGoodRowIndex] = "Skipped...";
              else if (testpoints & testtrue)
              {
                if (datanos[0] == datanos[1])
                {
                  CheckString[lastGoodRowIndex] = "Same Point ?";
                  errcount++;
                }
                else
                {
                  // Each column naming an existing file point adds one to pointcount. A first
                  // number already paired with the same second number is marked "Ok (Extra)" and
                  // breaks before counting, while one paired with a different number is a
                  // "Duplicate Local ?" error. Example: rows 10/110, 11/111, 10/110 give
                  // pointcount 4.
                  for (int t = 0; t < 2; t++)
                  {
                    if (datanos[t] > 0 && drawArea.MCDMng.IsFilePoint(datanos[t]))
                    {
                      if (t == 0)
                      {
                        if (testPointList.ContainsKey(datanos[0]))
                        {
                          if (testPointList[datanos[0]] != datanos[1])
                          {
                            CheckString[lastGoodRowIndex] = "Duplicate Local ?";
                            errcount++;
                            continue;
                          }
                          else
                          {
                            CheckString[lastGoodRowIndex] = "Ok (Extra)";
                            break;
                          }
                        }

                        // Adding only after the key check keeps SortedList.Add from meeting a
                        // duplicate key.
                        testPointList.Add(datanos[0], datanos[1]);
                      }
                      pointcount++;
                    }
                    // "Ok" is written even when the first number is not a file point; only the
                    // continue and break above skip it.
                    if (t == 0)
                      CheckString[lastGoodRowIndex] = "Ok";
                  }
                }
              }
            }
          }
        }
      }
      bool valid = pointcount >= 4;
      // Results are shown when there is enough data or there are errors to list; with fewer than
      // four points and no errors, the form is left unchanged.
      if (valid || errcount > 0)
      {
        if (processing && errcount == 0)
        {
          string[] datanos = new string[InputValues.Count];
          InputValues.CopyTo(datanos);
          locMng.SetUnity(unityScale);
          locMng.LoadPoints(datanos);
          locMng.LoadCommonPoints(drawArea);
          locMng.Process();

          // replace some CheckValues with calculations
          for (int i = 0; i < CheckString.Count; i++)
          {
            if (CheckString[i] == "Ok")
            {
              // Each "Ok" row becomes the manager's two results for that index, joined by " / ".
              CheckString[i] = locMng.GetResult(i, true) + " / " + locMng.GetResult(i, false);
            }
          }
        }
        StringBuilder sb2 = new StringBuilder();

        for (int row = 0; row < InputValues.Count; row++)
        {
          sb2.Append(InputValues[row]);
          sb2.Append("\t");
          sb2.Append(CheckString[row]);
          sb2.Append("\r\n");
        }
        InputForm.SetExtraData("LoadResults", new string[] { sb2.ToString() });
        InputForm.SetExtraData("ShowCalculations", locMng.GetCalculations());
      }
      return valid && errcount == 0;
    }


    /// <summary>
    /// Each click snaps to a file point and stores its number. Step 1 moves to step 2 first; step 2
    /// fills the first number and step 3 the second, after which the step wraps to 2, so a third
    /// click replaces the first number.
    /// </summary>
    public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
    {
      PointD docPoint = drawArea.BackTrackMouseD(e.Location);
      PointI screenPoint = new PointI(e.Location);
      lastClickPoint.Copy(docPoint);

      string[] results = new string[10];

      SetCurrentEditControl(-1);
      if (CurrentStep != 99)
      {

        if (CurrentStep == 1)
          CurrentStep = 2;

        InputDataKey = CurrentStep;
        uint ptnum = SnapGuidePoint(drawArea, screenPoint, ref docPoint, false);
        if (BreakCurrentAction)
        {
          RestoreTestPointNumbers();
        }
        else
          if (ptnum != 0)
        {
          clickPointNos[CurrentStep - 2] = ptnum;
          results[CurrentStep - 1] = App.PgmSet.IntegerText(ptnum);
          CurrentStep++;
          if (CurrentStep > 3)
            CurrentStep = 2;
        }
      }

      // The form is updated and the guide drawn only when the click was not broken and a data key
      // is set.
      if (!BreakCurrentAction && InputDataKey > -1 && ValidInputForm())
      {
        InputSetData(results);
        LoadPointAndTracker(drawArea, screenPoint);
        InputSetFocusToControl(false);
      }
      ActivateInputForm(drawArea);
    }

    /// <summary>
    /// Records each clicked number that is a valid file point in testPointNos. It selects the drawn
    /// point of the first number when exactly one was found, otherwise of the second, and starts a
    /// zero-length guide line at the first point's coordinates.
    /// </summary>
    protected void LoadPointAndTracker(DrawAreaControl drawArea, PointI screenPoint)
    {
      int i = 0;
      int found = 0;
      uint key = 0;
      uint key2 = 0;

      MCfilept pt = drawArea.mcd.GetFilePoint(clickPointNos[i]);
      if (pt != null && pt.IsValid())
      {
        found++;
        testPointNos[i] = key = clickPointNos[i];
      }
      i++;
      MCfilept pt2 = drawArea.mcd.GetFilePoint(clickPointNos[i]);
      if (pt2 != null && pt2.IsValid())
      {
        found++;
        testPointNos[i] = key2 = clickPointNos[i];
      }

      Entity pointEntity = drawArea.LayerMng.FindEntity(clickPointNos[found == 1 ? 0 : 1], typeof(DrawPoint));
      if (pointEntity != null)
      {
        drawArea.LayerMng.SelectObject(pointEntity);
        TrackersStart(drawArea);
        CurrentEntity = new DrawLine(drawArea, pt.east, pt.north, pt.east, pt.north);
        CurrentEntity.AddNewGuideObject();
      }
    }

    /// <summary>
    /// With snapping on, the tracker starts if needed; the cursor then snaps from the current
    /// line's handle 2, or as a plain point when there is no line.
    /// </summary>
    public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
    {
      PointD docPoint = drawArea.BackTrackMouseD(e.Location);
      PointI screenPoint = new PointI(e.Location);

      if (SnapPoint != SnapTypeAllowed.NoSnap)
      {
        if (CurrentEntity == null)
        {
          TrackersStart(drawArea);
        }
        if (CurrentEntity != null)
          SnapGuidePoint(drawArea, CurrentEntity, 2, screenPoint, ref docPoint);
        else
          SnapGuidePoint(drawArea, screenPoint, ref docPoint);
      }
      base.OnMouseMove(drawArea, e);
    }
  }
}
