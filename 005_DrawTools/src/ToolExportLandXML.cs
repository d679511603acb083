/*
 * Exports the drawing to a LandXML file after the user sets options on a form. ToolStart keeps the
 * file name passed in func and creates the form on first use, defaulting it to the selection when
 * points, lines or arcs are selected. GetInputData reads the description and the parcel and
 * surfaces flags. NewEntity counts the points matched by the form's selections and writes the file
 * only when that count is positive or surfaces are requested.
 */
using System;
using JaltaRa;
using ControlBase;
using CommonSettings;

namespace DrawTools
{
    #region Export File Object functions

    internal class ToolExportLandXML : ToolObject
    {
        private bool Parcel;
        private bool Surfaces;
        /// <summary>
        /// Taken from func only when the form is first created, and reused on every later start.
        /// </summary>
        private string currentFilename = "";
        private string desc = "";

        public ToolExportLandXML(DrawTools.App.AppManager Appin, string data, int type)
            : base(Appin)
        {
            Ex = data;
            ToolType = type;
            Steps = 6;
            AllowNewPoint = false;
            SnapPoint = SnapTypeAllowed.NoSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            AllowObjectSelectionMenu = true;
            UseExtendedDataEntry = false;
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            if (!ValidInputForm())
            {
                currentFilename = func;
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
                if (drawArea.LayerMng.IsEntitySelected(typeof(DrawPoint)) ||
                        drawArea.LayerMng.IsEntitySelected(typeof(DrawLine)) ||
                        drawArea.LayerMng.IsEntitySelected(typeof(Draw2PointArc)))
                    InputForm.SendCommand("InputForm.DefaultToSelected.True");
            }
            if (ValidInputForm())
            {
                InputForm.SetExtraData("FileName", new string[] { currentFilename });
                InputShow();
                ToolSetFocus(drawArea);
            }
        }

        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            bool retVal = false;
            if (GetInputData(drawArea, data))
            {
                retVal = true;
            }
            return retVal;
        }

        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool result = false;
            // Fields 1, 2 and 5 are skipped. data[3] is the description, data[4] the parcel flag
            // and data[6] the surfaces flag. The index advances before each read, so a missing
            // field or a bad boolean is reported at e - 1, the field that failed.
            int e = 1;
            try
            {
                e++;
                e++;
                desc = data[e++];
                Parcel = CurrentSettings.BooleanValue(data[e++]);
                e++;
                Surfaces = CurrentSettings.BooleanValue(data[e++]);
                e = 99;
            }
            catch (Exception error)
            {
                ToolError(e - 1, error.Message);
            }
            finally
            {
                if (e >= 99)
                    result = true;
            }
            return result;
        }

        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool ret = false;
            int hits = 0;
            PointRangeManager prm = null;
            // Requires a Store command with valid input. ret only reflects that both the point and
            // the entity selection lists exist; hits is the number of points the range selects.
            bool valid = data[0] == "Store" && GetInputData(drawArea, data);
            if (valid)
            {
                ListPointSelection a = (ListPointSelection)InputForm.GetListEntity("PointSelection");
                ListEntityBase b = (ListEntityBase)InputForm.GetListEntity("EntitySelection");
                if (a != null && b != null)
                {
                    prm = new PointRangeManager(a, drawArea);
                    if (prm != null)
                    {
                        prm.SetViewOptions(b.LongName);
                        prm.SelectAll(false, true);
                        hits = prm.Count;
                    }
                    ret = true;
                }
            }
            // The file is written when any point matched or surfaces were requested; for example,
            // zero points with Surfaces on still exports. The form is closed first, and the job
            // log records either a saved message or an error message with the file name.
            if (valid && (hits > 0 || (Surfaces == true)))
            {
                if (ValidInputForm())
                    InputForm.Close();

                bool result = drawArea.SaveLandXML(currentFilename, desc, Parcel, Surfaces);
                if (result)
                    drawArea.JobLogMng.AddPostBackMessage("mc.File.Saved.Text", currentFilename);
                else
                    drawArea.JobLogMng.AddPostBackMessage("mc.File.Saved.Error.Text", currentFilename);

                drawArea.ReDrawAll();
            }
            else
            {
                DisplayMessage(drawArea, "mc.Error.SelectionNotFound");
            }
            return ret;
        }
    }
    #endregion Export Project object functions
}
