/*
 * Shows a modal form of duplicate-point options and checks the values the form sends back.
 * ToolStart reuses or creates the form, passes it the post-back data waiting on the draw area,
 * clears that queue and shows the form modally. GetInputData checks page-0 fields for the
 * PointNumber and PointCoordinates variants and enables form controls from the flags it reads.
 * NewEntity saves the helper options and copies the form's Parameters list into the draw area's
 * post-back data.
 */
using System;
using System.Collections;

using Base;
using JaltaRa;
using ControlBase;
using ControlBase.CaldeLin;
using Base.Drawing;
using CommonSettings;

namespace DrawTools
{
    /// <summary>
    /// Duplicate point options.
    /// </summary>
    internal class ToolDuplicatePoint : ToolModal
    {
        /// <summary>
        /// ctor for Duplicate point options.
        /// <para>-Set tool data.</para>
        /// </summary>
        /// <param name="Appin">DrawTools.App.AppManager</param>
        /// <param name="data">tool key word</param>
        /// <param name="type">designates input data device</param>
        public ToolDuplicatePoint(DrawTools.App.AppManager Appin, string data, int type)
            : base(Appin, data, type)
        {
            Steps = 1;
            ToolType = type;
            Ex = data;
            IsModal = true;
        }

        /// <summary>
        /// Process start of input for the tool.
        /// <para>-Request UI data from user.</para>
        /// </summary>
        /// <param name="func">unused Ex data</param>
        /// <param name="drawArea">drawing canvas area</param>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            // Runs the platform memory-reclaim task before the form is built or shown.
            Base.Platform.Execute(Base.Task.MemoryReclaim);
            if (!ValidInputForm())
            {
                InputForm = drawArea.FormFactory.CreateForm(ToolType, Ex);
            }
            {
                // Extra data is taken from the post-back queue, and the queue is cleared right
                // afterwards so those values are passed on only once.
                InputForm.SetExtraData(Ex, drawArea.GetPostBackData());
                drawArea.PostBackMng.Clear();
            }
            // The form is told to cancel the tool when it closes, then shown modally over the draw
            // area's owner.
            InputForm.SendCommand("InputForm.CancelToolOnClose.True");
            InputForm.ShowViewDialog(drawArea.Owner);
        }

        /// <summary>
        /// Cancel the current tool task.
        /// </summary>
        /// <param name="drawArea">drawing canvas area</param>
        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            // The form is hidden rather than closed, and the method always returns true.
            base.ToolCancel(drawArea);
            if (ValidInputForm())
            {
                InputForm.Hide();
            }
            return true;
        }

        /// <summary>
        /// Filter and process the input data.
        /// </summary>
        /// <param name="drawArea">drawing canvas area</param>
        /// <param name="data">from the InputForm.Stored string argument</param>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            // The last character of data[0] is the page code, and a non-digit parses to 0, which
            // counts as page 0. index starts at 1 because data[0] holds the command. Reaching 99
            // marks success, and a throw reports the field at index - 1.
            var enable = new bool[20];
            var result = false;
            var index = 1;
            var page = 0;
            var pageCode = data[0].Substring(data[0].Length - 1);

            try
            {
                if (Ex == "PointNumber" && ValidInputForm())
                {
                    int.TryParse(pageCode, out page);
                    if (page == 0)
                    {
                        // PointNumber reads a flag and a number, then two flags, then a flag and
                        // an offset. Each leading flag enables the number control read right after
                        // it, at index - 1. With the last flag on, an offset of 0 or less throws,
                        // and the error lands on the offset field at index 6.
                        bool f1 = enable[index] = CurrentSettings.BooleanValue(data[index++]);
                        App.PgmSet.IntegerValue(data[index++]);
                        InputForm.EnableControl(index - 1, page, f1);
                        enable[index] = CurrentSettings.BooleanValue(data[index++]);
                        enable[index] = CurrentSettings.BooleanValue(data[index++]);
                        bool f2 = enable[index] = CurrentSettings.BooleanValue(data[index++]);
                        int i2 = App.PgmSet.IntegerValue(data[index++]);
                        InputForm.EnableControl(index - 1, page, f2);
                        if (f2 && i2 <= 0)
                            throw new Exception("Offset must be > 0");
                        index = 99;
                    }
                }
                else if (Ex == "PointCoordinates" && ValidInputForm())
                {
                    int.TryParse(pageCode, out page);
                    if (page == 0)
                    {
                        // PointCoordinates reads five flags from data[1] to data[5] and only
                        // checks that they parse.
                        enable[index] = CurrentSettings.BooleanValue(data[index++]);
                        enable[index] = CurrentSettings.BooleanValue(data[index++]);
                        enable[index] = CurrentSettings.BooleanValue(data[index++]);
                        enable[index] = CurrentSettings.BooleanValue(data[index++]);
                        enable[index] = CurrentSettings.BooleanValue(data[index++]);
                        index = 99;
                    }
                }
            }
            catch (Exception error)
            {
                ToolError(index - 1, error.Message, page);
            }
            finally
            {
                // Success needs index at 99, so any other page, any other Ex value or an invalid
                // form returns false.
                if (index >= 99)
                    result = true;
            }
            return result;
        }

        /// <summary>
        /// Input data changed, update entity input.
        /// </summary>
        /// <param name="drawArea">drawing canvas area</param>
        /// <param name="data">updated input data</param>
        public override bool InputChanged(DrawAreaControl drawArea, string[] data)
        {
            bool ret = false;
            // Checking is skipped while the form reports InternalFlag as valid. Otherwise errors
            // are reported without moving the focus.
            if (ValidInputForm() && !InputForm.IsValid("InternalFlag"))
            {
                FocusOnError = false;
                if (GetInputData(drawArea, data))
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Valid input, create the object.
        /// </summary>
        /// <param name="drawArea">drawing canvas area</param>
        /// <param name="data">from the InputForm.Stored string argument</param>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool ret = false;
            if (GetInputData(drawArea, data))
            {
                if (ValidInputForm())
                {
                    // After the helper options are saved and the store is marked complete, the
                    // Parameters list is copied into a string array. That array becomes the draw
                    // area's post-back data, and the list is then cleared.
                    InputForm.SendCommand("InputForm.SaveHelperOptions");
                    InputSetStoreComplete(true);
                    
                    {
                        ArrayList arrayData = InputForm.GetArrayData("Parameters");
                        if (arrayData != null)
                        {
                            string[] result = new string[arrayData.Count];
                            var i1 = 0;
                            foreach (string ss in arrayData)
                            {
                                result[i1++] = ss;
                            }
                            arrayData.Clear();
                            drawArea.SetPostBackData(result);
                        }
                    }
                }
            }
            return ret;
        }
    }
}
