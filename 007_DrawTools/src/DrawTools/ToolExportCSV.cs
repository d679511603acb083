/*
 * Exports selected points to a CSV file through an input form. ToolStart creates the form once and
 * remembers the target file name from func. When a point, line or two-point arc is selected, the
 * form defaults to that selection. When the form sends Store, NewEntity reads the point-range and
 * output-entity lists and selects every point in the range. If any points were found it closes the
 * form and saves the CSV, logging success or failure; with none found it shows an error and the
 * form stays open.
 */
using System.Drawing.Drawing2D;
using File_MCD;
using Base;
using CommonSettings;

namespace DrawTools
{
    internal class ToolExportCSV : ToolObject
    {
         /// <summary>
         /// Set from func only when the form is first created, then passed to the form and to
         /// SaveCSV.
         /// </summary>
         private string currentFilename = "";
         /// <summary>
         /// Creates an instance of the ToolExportCSV tool
         /// </summary>
         public ToolExportCSV(App.AppManager Appin, string data, int type)
              : base(Appin)
         {
              ToolType = type;
              Ex = data;
              Steps = 1; // show input forms at first step
              AllowNewPoint = false;
              SnapPoint = SnapTypeAllowed.NoSnap;
              SnapGrid = SnapTypeAllowed.NoSnap;
              AllowObjectSelectionMenu = true;
              UseExtendedDataEntry = false;
         }

         public override void ToolStart(string func, DrawAreaControl drawArea)
         {
              base.ToolStart(func, drawArea);
              // The file name and the selection default are set only when no valid form exists, so
              // a restart while a form is open keeps the earlier file name.
              if (!ValidInputForm())
              {
                   currentFilename = func;
                   InputForm = drawArea.FormFactory.CreateForm(ToolType);
                   if (drawArea.LayerMng.IsEntitySelected(typeof(DrawPoint)) || drawArea.LayerMng.IsEntitySelected(typeof(DrawLine)) || drawArea.LayerMng.IsEntitySelected(typeof(Draw2PointArc)))
                        InputForm.SendCommand("InputForm.DefaultToSelected.True");
              }

              if (ValidInputForm())
              {
                   InputForm.SetExtraData("FileName", new string[] { currentFilename });
                   InputShow();
                   ToolSetFocus(drawArea);
              }
         }

         /// <summary>
         /// The user has selected the Export event. format the Data and do the export.
         /// </summary>
         public override bool NewEntity(DrawAreaControl drawArea, string[] data)
         {
              bool isSelected = false;
              int recordCount = 0;
              PointRangeManager prangeMng = null;
              string shortName = "", longName = "";
              bool openFile = false;
              // Any command other than Store leaves recordCount at zero and so ends in the
              // selection-not-found message.
              if (data[0] == "Store")
              {
                   if (GetInputData(drawArea, data))
                   {
                        // Export opens the file afterwards only when the form's Open value is
                        // exactly "true".
                        openFile = InputForm.GetExtraData("Open") == "true";
                        ListPointSelection plist = (ListPointSelection)InputForm.GetListEntity("PointSelection");
                        ControlBase.ListEntityBase ilist = (ControlBase.ListEntityBase)InputForm.GetListEntity("EntityOutputSelection");
                        if (plist != null && ilist != null)
                        {
                             prangeMng = new PointRangeManager(plist, drawArea);
                             if (prangeMng != null)
                             {
                                  // The range manager's Count after SelectAll is the number of
                                  // records; zero or less stops the save.
                                  prangeMng.SelectAll(false, true);
                                  recordCount = prangeMng.Count;
                             }
                             isSelected = true;
                             shortName = ilist.ShortName;
                             longName = ilist.LongName;
                        }
                   }
              }
              if (recordCount <= 0)
                   DisplayMessage(drawArea, "mc.Error.Export.SelectionNotFound");
              else
              {
                   if (ValidInputForm())
                        InputForm.Close();

                   // The form is closed before saving, and SaveCSV's result chooses whether a
                   // success or an error message is logged with the file name.
                   if (drawArea.FileMng.SaveCSV(drawArea, currentFilename, shortName, longName, openFile))
                        drawArea.JobLogMng.AddPostBackMessage("mc.File.Saved.Text", currentFilename);
                   else
                        drawArea.JobLogMng.AddPostBackMessage("mc.File.Saved.Error.Text", currentFilename);
                   drawArea.ReDrawAll();
              }
              // The return value reports whether both lists were found, not whether the save
              // succeeded.
              return isSelected;
         }
    }
}
