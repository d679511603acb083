/*
 * Drives the modal plot-settings dialog when the tool's ex value is PlotSettings. ToolStart passes
 * the app's plot settings to the job summary's SetPlotDefaults and may take the annotation paper
 * height from the drawing's annotation file. It then gathers the dialog's keyed override values,
 * optionally applies them to a copy loaded from a posted-back profile, shows the form and destroys
 * it afterwards. While the form is open, InputChanged and GetInputData parse one tab's fields by
 * position and enable the controls that follow each checkbox; for tab 2 they also render a preview
 * bitmap through ReDrawInputFormPictureBox. NewEntity commits the form's keyed values into the
 * app's plot settings, optionally saves a profile, and rewrites the annotation file when the paper
 * height changes.
 */
using System;
using System.Collections;

using JaltaRa;
using File_MCD;
using Base;
using ControlBase;
using Base.Drawing;
using Base.Images;

namespace DrawTools
{
internal class ToolModal_PlotSettings : ToolModal
{
	public ToolModal_PlotSettings(DrawTools.App.AppManager Appin, string data, int type) : base(Appin, data, type)
	{
        Steps = 1;

    }

	public override void ToolStart(string func, DrawAreaControl drawArea)
	{   
        base.ToolStartModal(func, drawArea);
        InputForm = null;

        if (ex == "PlotSettings")
        {
            // This is a reference to the app-wide plot settings object, so the Load calls below
            // write into the app's settings unless the profile branch swaps in a copy.
            CommonSettings.CurrentSettingsPlot currentsettingsPlot = this.App.PgmSet.GetPlotSettings;
            if (!ValidInputForm())
            {
                CommonSettings.CurrentSettingsJob jobSummary = null;
                if (drawArea.MCDMng.GetJobSummary(ref jobSummary))
                {
                    // Only runs when the drawing manager supplies a job summary.
                    jobSummary.SetPlotDefaults(currentsettingsPlot);
                }
                string mCFileName = drawArea.GetMCFileName(MC_Constants.FileNameAnnotate);
                // The annotation data starts from the current paper height. When the drawing's
                // annotation file is named and loads, its DXF text font height replaces the plot
                // setting's paper height.
                CommonSettings.Annotation.AnnotationData data = new CommonSettings.Annotation.AnnotationData(currentsettingsPlot.DXF_Annotation_Paper_Height);
                if (!string.IsNullOrEmpty(mCFileName) && data.LoadAnnotationFile(mCFileName))
                {
                    currentsettingsPlot.DXF_Annotation_Paper_Height = data.AnnoSettings.DxfTextFontHeight;
                }
                
                // The form is created only in this branch; every call below assumes InputForm is
                // set.
                InputForm = drawArea.FormFactory.CreateForm(this.ToolType);
            }

            // The form is asked to prepare its override list, which is then read back into the
            // keyed data. Three colour combo keys, each paired with the value 01, are appended to
            // it.
            InputForm.SendCommand("InputForm.SetExtraOverrideList");
            base.SetExtraKeyedData(InputForm.GetStringData("ExtrasOverrideList") as string[]);
            AppendExtraKeyedData(new string[]
            {
               "C15ColourComboC10","01", "C15ColourComboC20","01","C15ColourComboC30","01"
            });

            // A posted-back PlotSettings entry is loaded into a copy. On success, the keyed values
            // go into that copy, and only the copy feeds the Colors value below, leaving the app's
            // settings untouched. If the profile does not load, or nothing was posted back, the
            // keyed values are loaded into the app's settings directly.
            if (drawArea.PostBackMng.ContainsData("PlotSettings"))
            {
                CommonSettings.CurrentSettingsPlot plot_new = new CommonSettings.CurrentSettingsPlot(currentsettingsPlot);
                if (drawArea.ProfileMng.LoadPlotSettings(drawArea.PostBackMng.Get("PlotSettings"), plot_new))
                {
                    plot_new.Load(this.extraKeyedDataList);
                    currentsettingsPlot = plot_new;
                }
                else
                {
                    currentsettingsPlot.Load(this.extraKeyedDataList);                    
                }
            }
            else
            {
                currentsettingsPlot.Load(this.extraKeyedDataList);                
            }

            InputForm.SetExtraData("ExtrasOverrideList", this.GetExtraKeyedData());
            InputForm.SetExtraData("Colors", currentsettingsPlot.NorthPointColour);
            
            // The post-back data is consumed here, so a later start of the tool does not load the
            // same profile again.
            drawArea.PostBackMng.Clear();
            InputForm.ShowViewDialog(drawArea.Owner);
        }
        // Runs whether or not ex matched.
        DestroyInputForm();
    }

	public override bool ToolCancel(DrawAreaControl drawArea)
	{	   
        return base.ToolCancel(drawArea);
    }

	/// <summary>
	/// Turns off FocusOnError for live edits, then runs the same parse used on commit.
	/// </summary>
	public override bool InputChanged(DrawAreaControl drawArea, string[] data)
	{
        this.FocusOnError = false;
        return GetInputData(drawArea, data);
    }

	/// <summary>
	/// data[0] names the event and must be non-empty, because its last character selects the tab.
	/// Fields follow from data[1] in control order. data_index moves past each field before the
	/// field is parsed, so after any exception data_index - 1 is the failing field passed to
	/// ToolError. On success, data_index jumps by 99, and that is what sets ok in the finally
	/// block, so parsing must never reach 99 on its own. An unrecognised tab, a form that is not
	/// valid or another ex value reads nothing and still returns true.
	/// </summary>
	public override bool GetInputData(DrawAreaControl drawArea, string[] data)
	{
        bool[] flagsOk = new bool[20];
        bool ok = false;
        int data_index = 1;
        int setExFormIndex = 0;
        bool redrawInputForm = false;

        if (InternalFlag)
        {
            InternalFlag = false; //  the command internal is being called so ignore recursion
        }

        string tabIndex = data[0].Substring(data[0].Length - 1);
        try
        {
            if (this.ex == "PlotSettings")
            {

                if (ValidInputForm())
                {
                    // setExFormIndex gets the tab number for EnableControl and ToolError; a
                    // non-digit leaves it at 0.
                    Int32.TryParse(tabIndex, out setExFormIndex);
                    switch (tabIndex)
                    {
                        // Skips data[1], stores data[2] to data[8] in flagsOk[2] to flagsOk[8],
                        // and leaves data_index at 9. Controls 9 and 10 follow flag 8. After
                        // data[9] is read into flagsOk[9], control 10 is set again only while flag
                        // 8 is on, to the inverse of flag 9. Example: flag 8 on and flag 9 on
                        // leaves control 10 disabled.
                        case "0":
                            data_index++;
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);//paper checkbox
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);//paper checkbox
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);//paper checkbox
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);//paper checkbox
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);//paper checkbox
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);//paper checkbox
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);//paper checkbox
                            InputForm.EnableControl(data_index, setExFormIndex, flagsOk[data_index - 1]);
                            InputForm.EnableControl(data_index + 1, setExFormIndex, flagsOk[data_index - 1]);
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);//paper checkbox
                            if (flagsOk[data_index - 2])
                            {
                                InputForm.EnableControl(data_index, setExFormIndex, !flagsOk[data_index - 1]);
                            }
                            break;

                        // Each checkbox enables the control right after it: flag 1 controls 2,
                        // flag 3 controls 4, flag 5 controls 6 and 7, and flag 8 controls 9. The
                        // Distance and Number results are discarded; their only effect here is any
                        // exception, which the catch reports against that field. This is the only
                        // tab that sets redrawInputForm.
                        case "2":
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);//Use Page
                            InputForm.EnableControl(data_index, setExFormIndex, flagsOk[data_index - 1]);
                            this.App.PgmSet.DistanceValue(data[data_index++]);// back margin 
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);// auto back fit 
                            InputForm.EnableControl(data_index, setExFormIndex, flagsOk[data_index - 1]);
                            this.App.PgmSet.DistanceValue(data[data_index++]);// auto back fit 
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);// auto page fit 
                            InputForm.EnableControl(data_index, setExFormIndex, flagsOk[data_index - 1]);
                            InputForm.EnableControl(data_index + 1, setExFormIndex, flagsOk[data_index - 1]);
                            this.App.PgmSet.DistanceValue(data[data_index++]);// auto page fit 
                            this.App.PgmSet.NumberValue(data[data_index++]);// auto page fit 
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);// restore 
                            InputForm.EnableControl(data_index, setExFormIndex, flagsOk[data_index - 1]);
                            this.App.PgmSet.DistanceValue(data[data_index++]);// restore
                            redrawInputForm = true;
                            break;

                        // Reads five checkboxes, data[1] to data[5], with no enabling and no
                        // preview.
                        case "3":
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);//paper checkbox
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);//paper checkbox
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);//paper checkbox
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);//paper checkbox
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);//paper checkbox
                            break;

                        // Flags 1 to 3 come from data[1] to data[3]; control 4 follows flag 2 and
                        // control 5 follows flag 3. data[4] and data[5] are skipped, then flags 6
                        // to 8 are read. Flag 8 enables controls 9, 10 and 11, which are the two
                        // distances and the integer read next. Flag 12 then enables control 13,
                        // the exaggeration number.
                        case "1":
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);// show featurechecksp
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);// show featurechecksp
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);// show featurechecksp
                            InputForm.EnableControl(data_index, setExFormIndex, flagsOk[data_index - 2]);
                            InputForm.EnableControl(data_index + 1, setExFormIndex, flagsOk[data_index - 1]);
                            data_index++;
                            data_index++;
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);// show featurechecksp
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);// enableh horizontal plot
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);// enablev horizontal plot
                            InputForm.EnableControl(data_index, setExFormIndex, flagsOk[data_index - 1]);
                            InputForm.EnableControl(data_index + 1, setExFormIndex, flagsOk[data_index - 1]);
                            InputForm.EnableControl(data_index + 2, setExFormIndex, flagsOk[data_index - 1]);
                            this.App.PgmSet.DistanceValue(data[data_index++]); // distanceh>0
                            this.App.PgmSet.IntegerValue(data[data_index++]); //top unit V integer<>0
                            this.App.PgmSet.DistanceValue(data[data_index++]); // DistanceV>0
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);// enable vertical plot exd
                            InputForm.EnableControl(data_index, setExFormIndex, flagsOk[data_index - 1]);
                            // Read from data[13], leaving data_index at 14. A zero value is
                            // treated as 1, only for the range test below.
                            Double exaggg = this.App.PgmSet.NumberValue(data[data_index++]); // Vertical Exg
                            if (SurveyMaths.iszero(exaggg))
                            {
                                exaggg = 1;
                            }
                            // Values above 50 report an error at position 23 (data_index 14 plus
                            // 9). The case then breaks normally, so ok is still set unless
                            // ToolError throws.
                            if (exaggg > 50)
                            {
                                ToolError(data_index + 9, ResourcesBase.PDN_Resources.GetString("mc.Error.Vertical.Ex.Text"));
                            }
                            break;                        
                        // Flag 1 enables control 2, the offset distance read from data[2].
                        case "4":
                            flagsOk[data_index] = CommonSettings.CurrentSettings.BooleanValue(data[data_index++]);// show offset
                            InputForm.EnableControl(data_index, setExFormIndex, flagsOk[data_index - 1]);
                            this.App.PgmSet.DistanceValue(data[data_index++]); // ofset

                            break;
                    }
                }
            }
            data_index += 99;
        }
        catch (Exception ee)
        {
            ToolError(data_index - 1, ee.Message, setExFormIndex);
        }
        finally
        {
            if (data_index >= 99)
            {
                ok = true;
            }
        }
        // After a successful tab 2 parse, helper options are saved and a fresh preview bitmap is
        // sent to the form as HitBitmap. InputChanged2, compared without regard to case, skips
        // InputRefresh; other tab 2 events refresh the form.
        if (ok && redrawInputForm)
        {
            InputForm.SendCommand("InputForm.SaveHelperOptions");
            ArrayList arr = new ArrayList();
            arr.Add(ReDrawInputFormPictureBox(drawArea));
            InputForm.SetArrayData("HitBitmap", arr);
            if (String.Compare(data[0], "InputChanged2", StringComparison.OrdinalIgnoreCase) != 0)
            {
                InputRefresh();
            }
        }
        return ok;

    }

	/// <summary>
	/// Commits only when the parse succeeds and the form is valid. The form's keyed extras
	/// overwrite the app's plot settings, and its Colors object becomes the north point colour. If
	/// data[0] starts with SaveProfile, it asks before saving a profile, always posts
	/// Save.Config.Current and returns true. SavePlotProfile saves without asking and returns
	/// false, so InputSetStoreComplete is told the store did not complete. Any other event returns
	/// true.
	/// </summary>
	public override bool NewEntity(DrawAreaControl drawArea, string[] data)
	{
        bool ok = false;

        if (GetInputData(drawArea, data) == true && this.ValidInputForm())
        {
            InputForm.SendCommand("InputForm.SaveHelperOptions");
            if (ex == "PlotSettings")
            {
                // Kept to detect an annotation height change made through the form.
                double old_annotation = this.App.PgmSet.GetPlotSettings.DXF_Annotation_Paper_Height;
                this.SetExtraKeyedData(InputForm.GetStringData("UserControlFormManagerExtrasList") as string[]);
                this.App.PgmSet.GetPlotSettings.Update(this.extraKeyedDataList);
                this.App.PgmSet.GetPlotSettings.NorthPointColour = (Int32)InputForm.GetExtraObjectData("Colors");
                if (data[0].StartsWith("SaveProfile"))
                {
                    if (MessageBox.AskYesNo(ResourcesBase.PDN_Resources.GetString("mc.Save.Plot.Profile.Text")))
                    {
                        drawArea.ProfileMng.SavePlotSettings(this.App.PgmSet.GetPlotSettings);
                    }
                    drawArea.PostCommand("Save.Config.Current", 50);
                    ok = true;
                }
                else if (data[0].StartsWith("SavePlotProfile"))
                {
                    drawArea.ProfileMng.SavePlotSettings(this.App.PgmSet.GetPlotSettings);
                    ok = false;
                }
                else
                {
                    ok = true;
                }
                // When the height has changed, the drawing's annotation file, if named and
                // loadable, gets the new DXF text font height and is saved back through the draw
                // area.
                if (!(SurveyMaths.isequal(this.App.PgmSet.GetPlotSettings.DXF_Annotation_Paper_Height, old_annotation)))
                {
                    string fileName = drawArea.GetMCFileName(MC_Constants.FileNameAnnotate);
                    CommonSettings.Annotation.AnnotationData data2 = new CommonSettings.Annotation.AnnotationData(this.App.PgmSet.GetPlotSettings.DXF_Annotation_Paper_Height);
                    if ((!(string.IsNullOrEmpty(fileName)) && data2.LoadAnnotationFile(fileName))==true)
                    {
                        data2.AnnoSettings.DxfTextFontHeight = this.App.PgmSet.GetPlotSettings.DXF_Annotation_Paper_Height;
                       
                        drawArea.AnnotationSettingsSave(data2, fileName);
                    }
                }
            }           
            this.InputSetStoreComplete(ok);
        }
        return ok;
    }

    /// <summary>
    /// Builds the preview image for the dialog's picture box. It uses a DrawControlManager in plot
    /// mode whose CurrentPlot is a fresh copy of the app settings, updated with the form's current
    /// extras that are not yet committed. It draws two fixed sample points and a border. Returns
    /// null when the form reports no picture box size.
    /// </summary>
    private BitmapObject ReDrawInputFormPictureBox(DrawAreaControl drawArea)
    {
        BitmapObject bitmap = null;
        // Force to screenmode at this == it is more likely to be updated from screenmode
        drawArea.PlotLayer = null;

        DrawControlManager displaydata = new DrawControlManager(this.App, drawArea.Owner);
        // Set the current settings for plotting
        displaydata.CurrentPlot = new CommonSettings.CurrentSettingsPlot(this.App.PgmSet);
        this.SetExtraKeyedData(InputForm.GetStringData("UserControlFormManagerExtrasList") as string[]);
        displaydata.CurrentPlot.Update(this.extraKeyedDataList);
        displaydata.PlotActive = true;

        using (DrawPoint p1 = new DrawPoint(drawArea, 0.02, 0.005, -10000f, "POOL"))
        {
            using (DrawPoint p2 = new DrawPoint(drawArea, 0.005, 0.005, 123.456f, "NS"))
            {
                ArrayList arr = InputForm.GetArrayData("PictureBox.Size") as ArrayList;
                if (arr != null && arr.Count > 0)
                {
                    Base.Drawing.Size size = (Base.Drawing.Size)arr[0];
                    bitmap = ImageTools.GetBitmapObject(size.Width, size.Height);
                    // ww and hh are the bitmap width and height, both divided by the horizontal
                    // resolution; together they form the device rectangle passed below.
                    float ww = bitmap.Width / bitmap.HorizontalResolution;
                    float hh = bitmap.Height / bitmap.HorizontalResolution;

                    displaydata.SetDeviceScreen(true, 0.0, 0.0, new Base.Drawing.RectangleF(0.0f, 0.0f, ww, hh), bitmap.HorizontalResolution, bitmap.VerticalResolution, 1);

                    bool hidden = false;
                    // this.minor flips between -2 and 23 on each call, which swaps the point and
                    // border colours. Example: with minor at 23, the points are red and the border
                    // steel blue; minor becomes -2, so the next call draws steel blue points with
                    // a red border.
                    if (this.minor >= 0)
                    {

                        hidden = true;
                        this.minor = -2;
                    }
                    else
                    {
                        this.minor = 23;
                    }
                    using (Pen pointsPen = Platform.GetPen((hidden == true ? Color.Red : Color.SteelBlue), 0.025f))
                    {
                        using (Pen pointsPen2 = Platform.GetPen((hidden == true ? Color.SteelBlue : Color.Red), 0.025f))
                        {
                            using (GraphicsObject g = Platform.GetGraphics(bitmap, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.ContextToolPlotSetting)))
                            {
                                DrawingToolsEx.PrepareGraphicsAndClear(g, false, Color.White);
                                using (var pens = Platform.GetPenManager())
                                {
                                    // Pen slot 101 draws both points and slot 102 the four border
                                    // lines.
                                    pens.Set(101, pointsPen);
                                    pens.Set(102, pointsPen2);
                                    g.SetPens(pens);
                                    p1.Draw(g, displaydata, 101);
                                    p2.Draw(g, displaydata, 101);
                                    // Draws the top edge, the bottom edge at hh - 0.02, then the
                                    // left and right edges. Each is inset by 0.01, except the
                                    // right end of the top line, which reaches ww.
                                    DrawingToolsEx.DrawLineWorker(g, 102, 0.01f, 0.01f, ww, 0.01f);
                                    DrawingToolsEx.DrawLineWorker(g, 102, 0.01f, hh - 0.02f, ww - 0.01f, hh - 0.02f);
                                    DrawingToolsEx.DrawLineWorker(g, 102, 0.01f, 0.01f, 0.01f, hh - 0.01f);
                                    DrawingToolsEx.DrawLineWorker(g, 102, ww - 0.01f, 0.01f, ww - 0.01f, hh - 0.01f);
                                }

                            }
                        }
                    }

                }
                // Final runs on each point before its using block disposes it.
                p2.Final();
            }
            p1.Final();
            
        }
        return bitmap;
    }
}
}
