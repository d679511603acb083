/*
 * Runs the plot settings dialog. ToolStart seeds the program's plot settings from the job summary,
 * the annotation file and any posted-back profile, merges a keyed list of extra overrides, and
 * shows the form. While the form is open, InputChanged sends each edit to GetInputData, which
 * picks a panel from the last character of data[0], parses that panel's fields by position, and
 * enables or disables the controls that depend on them; the sheet-size panel also redraws a
 * preview bitmap. NewEntity runs GetInputData once more, writes the form's values back into the
 * plot settings, can save a profile, and rewrites the annotation file when the paper text height
 * changed.
 */
using System;
using Base;
using Base.Drawing;
using Base.Images;

namespace DrawTools
{
	/// <summary>
	/// ModalTool class that handles collection the plot settings
	/// </summary>
	class ToolModal_PlotSettings : ToolModal
    {
        #region class variables

        #endregion

        #region public functions

        public ToolModal_PlotSettings(DrawTools.App.AppManager Appin, string data, int type)
            : base(Appin, data, type)				//create a standard modal tool
        {
            // This form has INPUTCHANGED set if changed until OK is pressed
            Steps = 1;					// form required for processing
        }

		#region distance functions

		/// <summary>
		/// DestroyInputForm runs after the branch below even when ex is not PlotSettings, so every
		/// start ends with the form destroyed.
		/// </summary>
		public override void ToolStart(string func, DrawAreaControl drawArea)		
        {
			base.ToolStartModal(func, drawArea);
 
            // InputForm is reset before the ValidInputForm check below, which decides whether the
            // defaults are loaded and a form is created.
            InputForm = null;
            //
			if (ex == "PlotSettings")  
            {
                // p starts as the program's own plot settings object, so the job defaults and
                // annotation height below are written straight into it before the form sees them.
                CommonSettings.CurrentSettingsPlot p = App.PgmSet.GetPlotSettings;
                //
                if (!ValidInputForm())
                {
                    //
                    // Set Scale from current scale
                    //
                    CommonSettings.CurrentSettingsJob j = null;
                    // The job defaults are applied only when GetJobSummary reports success;
                    // otherwise p keeps the values it already had.
                    if (drawArea.MCDMng.GetJobSummary(ref j))
                    {
                        j.SetPlotDefaults(p);
                    }
                    //
                    // Set Annotation Text Height from Annotation.xml file Text Height
                    //
                    string fn = drawArea.GetMCFileName(File_MCD.MC_Constants.FileNameAnnotate);
                    // The annotation object starts from the current paper height, and p takes the
                    // file's font height only when a file name exists and the file loads.
                    CommonSettings.Annotation.AnnotationData annotation = new CommonSettings.Annotation.AnnotationData(p.DXF_Annotation_Paper_Height);
                    if(!string.IsNullOrEmpty(fn) && 
                        annotation.LoadAnnotationFile(fn) == true)
                    {
                        p.DXF_Annotation_Paper_Height = annotation.AnnoSettings.DxfTextFontHeight;
                    }
                    //
                    InputForm = drawArea.FormFactory.CreateForm(ToolType);
                }               
                                
                //
                // Setup Extra Overrides
                //
                InputForm.SendCommand("InputForm.SetExtraOverrideList");
                // The form's override list is taken in keyed form, and the three colour combo
                // entries appended after it are each given the value 01.
                SetExtraKeyedData(InputForm.GetStringData("ExtrasOverrideList"));
                AppendExtraKeyedData(new string[] 
                { 
                    "C15ColourComboC10", "01",
                    "C15ColourComboC20", "01",
                    "C15ColourComboC30", "01"
                });
                //
                // Setup Screen Input
                if (drawArea.PostBackMng.ContainsData("PlotSettings"))
                {
                    // A posted-back profile is loaded into a new settings object built from p, and
                    // p switches to it only if the load succeeds; a failed load still fills the
                    // original p from the extras list.
                    CommonSettings.CurrentSettingsPlot PbPlot = new CommonSettings.CurrentSettingsPlot(p);
                    if (drawArea.ProfileMng.LoadPlotSettings(drawArea.PostBackMng.Get("PlotSettings"), PbPlot) == true)
                    {
                        PbPlot.Load(extraKeyedDataList);
                        p = PbPlot;
                    }
                    else
                    {
                        p.Load(extraKeyedDataList);
                    }
                }
                else
                {
                    p.Load(extraKeyedDataList);
                }

				//
                // Extra.ExtrasOverrideList
                InputForm.SetExtraData("ExtrasOverrideList", GetExtraKeyedData());
                // Extra.Colors
                InputForm.SetExtraData("Colors", p.NorthPointColour);
                //
                //
                drawArea.PostBackMng.Clear();
				// The post-back data was cleared just above, so it seeds only this showing of the
				// form.
				InputForm.ShowViewDialog(drawArea.Owner);
			}
            //
            // Quit
            DestroyInputForm();
		}

		public override bool ToolCancel(DrawAreaControl drawArea)
        {
            return base.ToolCancel(drawArea);
		}

        public override bool InputChanged(DrawAreaControl drawArea,  string[] data)
		{
            // Live edits turn FocusOnError off and then run the same parsing that NewEntity uses.
            FocusOnError = false;
			// This routine takes care of user inputs to the modal form
			// and stores the values into temporary variables
			return GetInputData(drawArea, data);		// get the form to store the input values
		}
        /// <summary>
        /// Pick up the changes
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool GetInputData(DrawAreaControl drawArea,  string[] data)
        {
            // onpanel keeps each parsed checkbox at the same position as its field in data, so
            // onpanel[i] holds the value of data[i]; twenty slots cover every position used.
            bool[] onpanel = new bool[20];
            bool ret = false;
            // index is the next data position to read, and fields start at 1 because data[0] is
            // the command. A read such as onpanel[index] = ...(data[index++]) stores into the slot
            // the field came from and then advances index.
            int index = 1;
            int p = 0;
            bool extraupdate = false;

            if (InternalFlag)
            {
                InternalFlag = false;
            }

            // The panel is chosen by the last character of data[0], so a command such as
            // InputChanged2 selects the sheet-size panel. data[0] must be non-empty, because this
            // line runs outside the try.
            string controlString = data[0].Substring(data[0].Length - 1);

            try
            {
                //
                // Main.Plot
                if (ex == "PlotSettings")
                {
                    if (ValidInputForm())
                    {
                        //
                        // Check which control has changed 
                        int.TryParse(controlString, out p);
                        // p is the panel number passed to every EnableControl call; a non-digit
                        // leaves it 0 and matches no case, so nothing is parsed.
                        switch (controlString)
                        {
                            case "0":	// Main.Plot
                                // Panel 0 starts at position 2, so data[1] is not read. The seven
                                // reads below fill onpanel[2] to onpanel[8] and leave index at 9.
                                index++;
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                // Controls 9 and 10 follow the checkbox at position 8.
                                InputForm.EnableControl(index, p, onpanel[index - 1]);
                                InputForm.EnableControl(index + 1, p, onpanel[index - 1]);
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                // Control 10 is then set again. When box 8 is on, the control is
                                // enabled only while box 9 is off; for example, 8 on and 9 on
                                // disables it. When box 8 is off, the control stays disabled from
                                // the call above.
                                if (onpanel[index - 2] == true)
                                {
                                    InputForm.EnableControl(index, p, !onpanel[index - 1]);		// Main.Plot.C15ColourCheckBox
                                }
                                break;

                            case "1":	// Main.Layout
                                // Panel 1 reads boxes 1 to 3, then enables control 4 from box 2
                                // and control 5 from box 3; positions 4 and 5 are stepped over
                                // without being read.
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                InputForm.EnableControl(index, p, onpanel[index - 2]);
                                InputForm.EnableControl(index + 1, p, onpanel[index - 1]);
                                index++;
                                index++;
                                // Boxes 6 to 8 follow, and box 8 drives controls 9, 10 and 11,
                                // whose values sit at positions 9 to 11.
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                InputForm.EnableControl(index, p, onpanel[index - 1]);
                                InputForm.EnableControl(index + 1, p, onpanel[index - 1]);
                                InputForm.EnableControl(index + 2, p, onpanel[index - 1]);
                                // The parsed results are not kept here; if a parser throws, the
                                // catch below reports the error at index-1, the position just
                                // read.
                                App.PgmSet.DistanceValue(data[index++]);
                                App.PgmSet.IntegerValue(data[index++]);
                                App.PgmSet.DistanceValue(data[index++]);
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                InputForm.EnableControl(index, p, onpanel[index - 1]);
                                // The vertical exaggeration is read from position 13, and a zero
                                // reading counts as 1.0. A value above 50 reports an error against
                                // control 23 (index 14 plus 9) without stopping the parse, so the
                                // method still returns true.
                                double Ex = App.PgmSet.NumberValue(data[index++]);
                                if (JaltaRa.SurveyMaths.iszero(Ex)) { Ex = 1.0; }
                                if (Ex > 50.0)
                                {
                                    ToolError(index + 9, ResourcesBase.PDN_Resources.GetString("mc.Error.Vertical.Ex.Text"));
                                }
                                break;

                            // Panel 2 pairs each checkbox with the controls and values after it.
                            // Box 1 enables control 2 (distance at 2), box 3 enables control 4
                            // (distance at 4), box 5 enables controls 6 and 7 (distance at 6,
                            // number at 7), and box 8 enables control 9 (distance at 9).
                            case "2":	// Main.Layout - Sheet Sizes
                                //
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                InputForm.EnableControl(index, p, onpanel[index - 1]);			// Main.Layout.SheetPreset.Width.Label.Main.Layout.SheetPreset.C5WidthComboBox
                                App.PgmSet.DistanceValue(data[index++]);

                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                InputForm.EnableControl(index, p, onpanel[index - 1]);			// Main.Layout.SheetPreset.Height.Label.Main.Layout.SheetPreset.C5HeightComboBox
                                App.PgmSet.DistanceValue(data[index++]);

                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);   // Main.Layout.IncludeSheetMargin.CheckBox
                                InputForm.EnableControl(index, p, onpanel[index - 1]);
                                InputForm.EnableControl(index + 1, p, onpanel[index - 1]);			// Main.Layout.SheetPreset.Height.Label.Main.Layout.SheetPreset.C8MarginComboBox
                                App.PgmSet.DistanceValue(data[index++]);
                                App.PgmSet.NumberValue(data[index++]);

                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);   // Main.Layout.IncludeSetVerticalExaggeration.CheckBox
                                InputForm.EnableControl(index, p, onpanel[index - 1]);			// Main.Layout.C25VerticalExaSetNumericUpDown
                                App.PgmSet.DistanceValue(data[index++]);

                                // Only this panel sets extraupdate, so only sheet-size edits
                                // redraw the preview bitmap below.
                                extraupdate = true;
                                break;

                            case "3":	// Main.Tweak
                                // Panel 3 only reads the five checkboxes at positions 1 to 5; no
                                // control is enabled or disabled.
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);		// Main.Tweak.C30ClearAddDataCheckbox
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                break;

                            case "4":	// Main.3D Plot
                                //
                                onpanel[index] = CommonSettings.CurrentSettings.BooleanValue(data[index++]);
                                // Panel 4 enables control 2 from the box at position 1 and reads a
                                // distance at position 2.
                                InputForm.EnableControl(index, p, onpanel[index - 1]);
                                App.PgmSet.DistanceValue(data[index++]);
                                break;
                            default: break;
                        }
                    }
                }
				// This line is reached only when nothing threw. Adding 99 lifts index to at least
				// 100, while a failed parse leaves it at most 14, and the finally block uses that
				// gap to set ret.
				index = index + 99;
			}
            catch (System.Exception exc)
            {
                // Each read advances index before its value is parsed, so index-1 is the position
                // of the field that failed.
                ToolError(index-1, exc.Message, p);
            }
			finally			// All errors come here if not handled locally
			{
				if (index >= (99))
				{
					ret = true;
				}
			}
            // After a good parse, panel 2 redraws the preview and sends it to the form as
            // HitBitmap. The form's refresh is skipped when data[0] is exactly InputChanged2 in
            // any letter case, while other commands ending in 2 still refresh.
            if (ret && extraupdate)
            {
                InputForm.SendCommand("InputForm.SaveHelperOptions");
                System.Collections.ArrayList al = new System.Collections.ArrayList();
                al.Add(ReDrawInputFormPictureBox(drawArea));
                InputForm.SetArrayData("HitBitmap", al);

                if (string.Compare(data[0], "InputChanged2", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    InputRefresh();
                }
            }
            return ret;
		}

		/// <summary>
		/// Parses once more with GetInputData. Only on success and with a valid form does it write
		/// the form's extras and north point colour into the program's plot settings.
		/// </summary>
		public override bool NewEntity(DrawAreaControl drawArea,  string[] data)
		{
			// This routine relies on InputChanged being called with the modal form before completion
			bool ret = false;
			if (GetInputData(drawArea, data))		// get the form to store the input values
			{
                if (ValidInputForm())
				{
					InputForm.SendCommand("InputForm.SaveHelperOptions");
                    // The paper text height is saved as annohh before Update, so a change can be
                    // detected after the form's values are applied.
                    if (ex == "PlotSettings")
                    {
                        // Annotation Text Height
                        double annohh = App.PgmSet.GetPlotSettings.DXF_Annotation_Paper_Height;
                        SetExtraKeyedData( InputForm.GetStringData("UserControlFormManagerExtrasList") );
                        App.PgmSet.GetPlotSettings.Update(extraKeyedDataList);
                        // Colors
                        App.PgmSet.GetPlotSettings.NorthPointColour = (int)InputForm.GetExtraObjectData("Colors");
                        //
                        if (data[0].StartsWith("SaveProfile"))
                        {
                            // SaveProfile asks before saving the profile, always posts the save of
                            // the current config and returns true. SavePlotProfile saves without
                            // asking and returns false, and any other command just returns true.
                            // SavePlotProfile does not start with SaveProfile, so the two tests
                            // cannot both match.
                            if (Base.MessageBox.AskYesNo(ResourcesBase.PDN_Resources.GetString("mc.Save.Plot.Profile.Text")))
                            {
                                drawArea.ProfileMng.SavePlotSettings(App.PgmSet.GetPlotSettings);
                            }
                            drawArea.PostCommand("Save.Config.Current", 50);
                            ret = true;
                        }
                        else if (data[0].StartsWith("SavePlotProfile"))
                        {
                            drawArea.ProfileMng.SavePlotSettings(App.PgmSet.GetPlotSettings);
                            ret = false;
                        }
                        else
                        {
                            ret = true;
                        }
                        //
                        // Update Annotation File Text Settings - text height is required 
                        //                                        by Plot Asymmetric Scale selection
                        if (!JaltaRa.SurveyMaths.isequal(App.PgmSet.GetPlotSettings.DXF_Annotation_Paper_Height, annohh))
                        {
                            // Only when the height changed is the annotation file loaded, given
                            // the new height and saved back, so the plot and annotation heights
                            // agree; a missing file name or a failed load leaves the file as it
                            // was.
                            string fn = drawArea.GetMCFileName(File_MCD.MC_Constants.FileNameAnnotate);
                            CommonSettings.Annotation.AnnotationData annotation = new CommonSettings.Annotation.AnnotationData(App.PgmSet.GetPlotSettings.DXF_Annotation_Paper_Height); 
                            if (!string.IsNullOrEmpty(fn) && 
                                annotation.LoadAnnotationFile(fn) == true)
                            {
                                annotation.AnnoSettings.DxfTextFontHeight = App.PgmSet.GetPlotSettings.DXF_Annotation_Paper_Height;
                                drawArea.AnnotationSettingsSave(annotation, fn);
                            }
                        }
                    }
                    
					// store the values into an entity
                    InputSetStoreComplete(ret);
				}
			}
			return ret;
		}

        /// <summary>
        /// Builds the preview. A throwaway DrawControlManager takes plot settings updated with the
        /// form's unsaved extras, then two sample points and a frame are drawn into a bitmap sized
        /// from the form's PictureBox.Size; the result is null when the form gives no size.
        /// </summary>
        private BitmapObject ReDrawInputFormPictureBox(DrawAreaControl drawArea)
        {
            BitmapObject bm = null;
            drawArea.PlotLayer = null;
            // Create a dummy DrawControlManager to get the screen and point settings!
            DrawControlManager d = new DrawControlManager(App, drawArea.Owner);
            d.CurrentPlot = new CommonSettings.CurrentSettingsPlot(App.PgmSet);
            SetExtraKeyedData(InputForm.GetStringData("UserControlFormManagerExtrasList"));
            d.CurrentPlot.Update(extraKeyedDataList);
            d.PlotActive = true;

            using (DrawPoint pt1 = new DrawPoint(drawArea, 0.02, 0.005, -10000F, "POOL"))
            {
                using (DrawPoint pt2 = new DrawPoint(drawArea, 0.005, 0.005, 123.456F, "NS"))
                {
                    //
                    System.Collections.ArrayList al = InputForm.GetArrayData("PictureBox.Size");
                    if (al != null && al.Count > 0)
                    {
                        Base.Drawing.Size sz = (Base.Drawing.Size)al[0];
                        bm = Base.ImageTools.GetBitmapObject(sz.Width, sz.Height);
                        // Pixel size divided by resolution gives the drawing extent; for example,
                        // 300 pixels at 96 gives 3.125.
                        float Width = bm.Width / bm.HorizontalResolution;
                        float Height = bm.Height / bm.HorizontalResolution;
                        d.SetDeviceScreen(true, 0.0, 0.0, new RectangleF(0, 0, Width, Height), bm.HorizontalResolution, bm.VerticalResolution, 1);
                        //
                        // Draw
                        bool pool = false;
                        // minor toggles between -2 and 23 on each call, so successive redraws swap
                        // the red and steel-blue pens between the points and the frame.
                        if (minor >= 0.0)
                        {
                            pool = true; minor = -2;
                        }
                        else
                        {
                            pool = false; minor = 23;
                        }
                        using (Base.Drawing.Pen pen1 = Platform.GetPen((pool ? Color.Red : Color.SteelBlue), 0.025F))
                        {
                            using (Base.Drawing.Pen pen2 = Platform.GetPen((pool ? Color.SteelBlue : Color.Red), 0.025F))
                            {
                                //
                                using (GraphicsObject g = Platform.GetGraphics(bm, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.SingleBitmapImageControls)))
                                {
                                    DrawingToolsEx.PrepareGraphicsAndClear(g, false, Color.White);
                                    // Pen 101 draws the two points and pen 102 the frame. The
                                    // frame lines sit 0.01 in from the edges, except the bottom
                                    // one at 0.02.
                                    using (PenManager p = Platform.GetPenManager())
                                    {
                                        // Register each pen.
                                        p.Set(101, pen1);
                                        p.Set(102, pen2);
                                        g.SetPens(p);
                                        //
                                        pt1.Draw(g, d, 101); pt2.Draw(g, d, 101);
                                        DrawingToolsEx.DrawLineWorker(g, 102, 0.01F, 0.01F,   Width, 0.01F);
                                        DrawingToolsEx.DrawLineWorker(g, 102, 0.01F, Height - 0.02F,   Width-0.01F, Height - 0.02F);
                                        DrawingToolsEx.DrawLineWorker(g, 102, 0.01F, 0.01F, 0.01F, Height - 0.01F);
                                        DrawingToolsEx.DrawLineWorker(g, 102, Width-0.01F, 0.01F, Width-0.01F, Height - 0.01F);
                                    }
                                }
                            }
                        }
                    }
                    // Final is called on each point before its using block disposes it.
                    pt2.Final();
                }
                pt1.Final();
            }

            return bm;
        }

        #endregion

        #endregion
    }
}
