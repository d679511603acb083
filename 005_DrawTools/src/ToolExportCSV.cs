/*
 * Exports the selected points to a CSV file through an input form. ToolStart creates the form if
 * none is valid, remembering func as the target file name, and sets the form to default to the
 * selection when a point, line or two-point arc is selected. It then passes the file name to the
 * form and shows it. On "Store", NewEntity reads the form and builds a point range from its point
 * selection list. It then saves the CSV with the output list's short and long names and logs
 * whether the save worked.
 */
namespace DrawTools
{
  using ControlBase;
  using DrawTools.App;

  #region ToolExportCSV
  class ToolExportCSV : ToolObject
  {

    /// <summary>
    /// Set from func only when a new form is created; later starts reuse it for as long as the form
    /// stays valid.
    /// </summary>
    private string currentFilename = "";

    public ToolExportCSV(AppManager Appin, string data, int type)
      : base(Appin)
    {
      ToolType = type;
      Ex = data;
      Steps = 1;
      base.AllowNewPoint = false;
      base.SnapPoint = MC.SnapTypeAllowed.NoSnap;
      base.SnapGrid = MC.SnapTypeAllowed.NoSnap;
      base.AllowObjectSelectionMenu = true;
      base.UseExtendedDataEntry = false;
    }

    public override void ToolStart(string func, DrawAreaControl drawArea)
    {
      base.ToolStart(func, drawArea);

      if (!ValidInputForm())
      {
        currentFilename = func;
        // select the last form settings
        InputForm = drawArea.FormFactory.CreateForm(ToolType);
        // Only these three entity types make the form default to the current selection.
        if (drawArea.LayerMng.IsEntitySelected(typeof(DrawPoint)) ||
          drawArea.LayerMng.IsEntitySelected(typeof(DrawLine)) ||
          drawArea.LayerMng.IsEntitySelected(typeof(Draw2PointArc)))
        {
          InputForm.SendCommand("InputForm.DefaultToSelected.True");
        }
      }

      if (ValidInputForm())
      {
        InputForm.SetExtraData("FileName", new string[] { currentFilename });
        InputShow();
        ToolSetFocus(drawArea);
      }
    }

    public override bool NewEntity(DrawAreaControl drawArea, string[] data)
    {
      bool created = false;
      int cnt = 0;

      MC.PointRangeManager pointRange = null;
      string sFilename = "";
      string sUnits = "";
      bool open = false;
      // Any command other than "Store", or failed input, leaves cnt at 0 and ends in the
      // selection-not-found message.
      if (data[0] == "Store" && GetInputData(drawArea, data))
      {
        // add point range processing
        open = InputForm.GetExtraData("Open") == "true";
        // These explicit casts throw if the form returns list entities of other types.
        ControlBase.ListPointSelection listPointSelection = (ControlBase.ListPointSelection)InputForm.GetListEntity("PointSelection");
        ControlBase.ListEntityBase listUnits = (ControlBase.ListEntityBase)InputForm.GetListEntity("EntityOutputSelection");
        if (listPointSelection != null && listUnits != null)
        {
          pointRange = new MC.PointRangeManager(listPointSelection, drawArea);
          if (pointRange != null)
          {
            pointRange.SelectAll(false, true);
            // The count after SelectAll is the number of points to export; zero leads to the error
            // message instead of a save.
            cnt = pointRange.Count;
          }
          // created becomes true once both lists exist, even with no points, so NewEntity can
          // return true after showing the error.
          created = true;
          // set exported names
          sFilename = listUnits.ShortName;
          sUnits = listUnits.LongName;
        }
      }

      if (cnt > 0)
      {
        if (ValidInputForm())
        {
          // The form is closed before saving.
          InputForm.Close();
        }
        // The save result decides whether a saved message or an error message is logged, each with
        // the file name.
        if (drawArea.FileMng.SaveCSV(drawArea,  currentFilename, sFilename, sUnits, open))
        {
          drawArea.JobLogMng.AddPostBackMessage("mc.File.Saved.Text", currentFilename);
        }
        else
        {
          drawArea.JobLogMng.AddPostBackMessage("mc.File.Saved.Error.Text", currentFilename);
        }

        drawArea.ReDrawAll();
      }
      else
      {
        DisplayMessage(drawArea, "mc.Error.Export.SelectionNotFound");
      }
      return created;
    }
  }
  #endregion
}
