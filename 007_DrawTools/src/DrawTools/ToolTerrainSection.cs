/*
 * Builds a terrain long section from a chosen path or layer, and optionally cross sections at a
 * fixed spacing, then writes them as LandXML text and pastes that into the drawing. ToolStart
 * either shows the input form or, for the fast command, builds a value array from the saved
 * section style and feeds it straight into NewEntity. GetInputData parses and range-checks that
 * array. NewEntity picks the path and calls CreateSection, which gathers intersected terrain
 * points through SectionManager and lays out each section with LoadXMLClip. The scale fields set
 * by SetScaleHandV and the running highestNorthing and lowestEasting are shared by these steps,
 * and the static text tables last for only one CreateSection run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JaltaRa;
using JaltaRa.DataRecorder;
using ControlBase;
using Base;
using Base.Drawing;
using File_MCD;
using File_MCD.LX;
using CommonSettings;
using ResourcesBase;
using DrawTools;
using ControlBase.CaldeLin;

namespace DrawTools
{
    /// <summary>
    /// Create a terrain section.
    /// </summary>
    internal class ToolTerrainSection : ToolLine
    {
        /// <summary>
        /// Added to the long section's chainage labels; read from data[3] and saved back into the
        /// section style as text.
        /// </summary>
        private double startChainage;
        /// <summary>
        /// When false, no cross-section paths are made and separation and offsets are forced to
        /// zero; the fast path always sets it false.
        /// </summary>
        private bool crossSection;
        private double separation;
        private double offsetLeft;
        private double offsetRight;
        /// <summary>
        /// Plot scale read from data[2]; zero becomes 250 and any other value must lie between 1
        /// and 10000. NewEntity also copies it into the general text scale.
        /// </summary>
        private double plotTextScale = 250;
        private double verticalExageration = 1;
        /// <summary>
        /// When set, the first and last point of each drawn cross section become new drawing points
        /// joined by a line.
        /// </summary>
        private bool store;
        /// <summary>
        /// Divisors rebuilt by SetScaleHandV from plotTextScale and verticalExageration; horizontal
        /// positions are divided by scaleH and heights are multiplied by 1000 / scaleV.
        /// </summary>
        private double scaleH = 1000D;
        private double scaleV = 1000D;
        /// <summary>
        /// Highest y reached by any raised profile point so far; reset to -999999 on each run and
        /// used to stack each cross section above everything drawn before it.
        /// </summary>
        private double highestNorthing;
        /// <summary>
        /// X of the first point of the most recently laid out section; the next cross section
        /// starts at this x.
        /// </summary>
        private double lowestEasting;
        /// <summary>
        /// Result of GetSelection; while true, OnMouseMove keeps the picked entity highlighted and
        /// snaps to lines.
        /// </summary>
        private bool currentSelectionActive;
        /// <summary>
        /// Both spacings are replaced from the name manager at the start of every CreateSection
        /// run, so these initial values apply only before the first run.
        /// </summary>
        private double sectionDatumSpacing = 15.0;
        private double sectionToSectionSpacing = 20.0;

        private string textStyleName = "Standard";
        private string codeLeft = "";
        private string codeRight = "";
        /// <summary>
        /// One datum per section, kept at the same index as the matching point list in sections.
        /// </summary>
        private ArrayList datums;
        private ArrayList sections;
        private SectionManager sectionMng;
        private string sectionTitle = "";

        /// <summary>
        /// Label templates keyed by name, plus whether each one contains a {0} placeholder;
        /// AddStaticText fills them and CreateSection sets them to null when it ends.
        /// </summary>
        private Dictionary<string, string> staticTexts = new Dictionary<string, string>();
        private Dictionary<string, bool> staticTextFormats = new Dictionary<string, bool>();

        /// <summary>
        /// Short anchor names for top-left, bottom-left and top-centre justification; only the form
        /// path of ToolStart fills them.
        /// </summary>
        private string tl = "";
        private string bl = "";
        private string tc = "";

        /// <summary>
        /// Initializes a new instance of the ToolTerrainSection class.
        /// </summary>
        /// <param name="Appin"></param>
        public ToolTerrainSection(DrawTools.App.AppManager Appin):base(Appin)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ToolTerrainSection class.
        /// </summary>
        /// <param name="Appin"></param>
        /// <param name="data"></param>
        /// <param name="type"></param>
        public ToolTerrainSection(DrawTools.App.AppManager Appin, string data, int type):base(Appin)
        {
            // GetInputData compares Ex with the fast command name, so the value given here changes
            // which fields get parsed.
            Ex = data;
            ToolType = type;
        }

        /// <summary>
        /// Initialises the Tool with all the required data.
        /// </summary>
        public override void Initial()
        {
            base.Initial();
            Steps = 3;
            AddFirstMenuName("Terrain.Section");
            AllowNewPoint = false;
            SnapPoint = SnapTypeAllowed.PointSnap;
            SnapGrid = SnapTypeAllowed.NoSnap;
            AllowObjectSelectionMenu = true;
            UseExtendedDataEntry = false;
        }

        /// <summary>
        /// Sets up the tool for use.
        /// Clears old values.
        /// Sets the input prompt text as needed.
        /// This function is called when the tool is selected by the user.
        /// </summary>
        /// <param name="func"></param>
        /// <param name="drawArea"></param>
        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);
            SnapGrid = SnapTypeAllowed.NoSnap;
            SnapPoint = SnapTypeAllowed.NoSnap;
            // Ex is cleared so a normal start parses the full form layout in GetInputData; the
            // fast branch sets it only around its own NewEntity call.
            Ex = "";
            // The fast entry skips the form and builds the tool's own data array from the saved
            // section style. Index 0 is a placeholder. The rest follow the order GetInputData
            // reads: exaggeration, plot scale, start chainage "0", text style name, then unused
            // slots.
            if (func == "Terrain.Section.Fast")
            {
                //fast data entry
                Ex = func;
                CommonSettings.SectionStyle sectionData = App.PgmSet.GetSectionStyle;
                crossSection = false;
                NewEntity(drawArea, new string[] { "Store", sectionData.scaleExageration,
                        sectionData.scalePlot, "0", sectionData.textstylename, "", "false", "", "" });
                Ex = "";
            }
            else
            {
                // The form opens with store locked and the lock active; GetInputData unlocks store
                // once all values pass their checks.
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
                InputForm.SendCommand("InputForm.StoreLocked.True");
                InputForm.SendCommand("InputForm.LockActive.True");

                // When something is already selected, the form is told to default its point
                // selection to it.
                if (drawArea.LayerMng.IsEntitySelected(null)) InputForm.SendCommand("InputForm.DefaultToSelected.True");
                InputForm.SetExtraData("List", drawArea.ProfileMng.GetSettingsList("Text.Styles"));
                tl = drawArea.AnchorManager.GetShortName((int)MC_Constants.TextImageAnchorAttributeEnum.TopLeft);
                bl = drawArea.AnchorManager.GetShortName((int)MC_Constants.TextImageAnchorAttributeEnum.BottomLeft);
                tc = drawArea.AnchorManager.GetShortName((int)MC_Constants.TextImageAnchorAttributeEnum.TopCentre);
                ToolShowFocusRefresh(drawArea);
                // base.TrackerReset is called directly because this class overrides TrackerReset
                // with an empty body.
                base.TrackerReset(drawArea);
                // Decides from the form's current point-selection entry whether mouse moves should
                // highlight and snap to lines.
                currentSelectionActive = GetSelection(drawArea);
            }
        }

        /// <summary>
        /// Use the selected item as selection option.
        /// </summary>
        /// <param name="dac"></param>
        /// <returns></returns>
        public bool GetSelection(DrawAreaControl dac)
        {
            // Only the current-selection key turns on line snapping and returns true; any other
            // entry turns snapping off and returns false. With no form, or no entry, the snap
            // setting is left alone and true is returned, which is what the fast path gets.
            if (ValidInputForm())
            {
                ListEntityBase item = (ListEntityBase)InputForm.GetListEntity("PointSelection");
                if (item != null)
                {
                    if (item.Key == MC_Constants.LayerCurrentSelectionKey)
                    {
                        SnapPoint = SnapTypeAllowed.AllLinesSnap;
                        return true;
                    }
                    else
                    {
                        SnapPoint = SnapTypeAllowed.NoSnap;
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Extracts the data from the input form.
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool GetInputData(DrawAreaControl drawArea, string[] data)
        {
            bool results=false;
            // field is the index of the next array slot; after an error, field - 1 is the slot
            // just read, and 99 marks that every slot passed.
            int field = 1;
            try
            {
                // Two passes over the same array. The first pass reads only the check boxes and
                // codes and enables their form controls; the second also reads and checks the
                // numbers. Because the flags are applied first, the form shows the right controls
                // even when a number check in the second pass throws.
                for (int loop = 1; loop<3;loop++)
                {
                    // Slots read: 1 exaggeration, 2 plot scale, 3 start chainage, 4 text style, 5
                    // skipped, 6 cross-section flag, 7 separation, 8 left offset, 9 right offset,
                    // 10 store flag, 11 left code, 12 right code.
                    field = 1;
                    if (loop == 2)
                    {
                        this.verticalExageration = App.PgmSet.NumberValue(data[field++]);
                        // An exaggeration of zero means 1; any other value must be from 0.1 to
                        // 10.1. A value of 20 throws here with field at 2, so the error is
                        // reported against slot 1.
                        if (SurveyMaths.iszero(verticalExageration)) verticalExageration = 1;
                        if ((verticalExageration < 0.1) || (verticalExageration > 10.1))
                            throw new Exception(PDN_Resources.GetString("mc.Error.Section.VerticalExag"));
                        // The scale is read as an integer but kept as a double; zero falls back to
                        // 250 before the range check.
                        this.plotTextScale = App.PgmSet.IntegerValue(data[field++]);
                        if (SurveyMaths.iszero(plotTextScale)) plotTextScale = 250;
                        if ((plotTextScale < 1) || (plotTextScale > 10000)) throw new Exception(PDN_Resources.GetString("mc.Error.Section.Scale"));
                        this.startChainage = App.PgmSet.DistanceValue(data[field++]);
                        this.textStyleName = data[field++];
                        // The scales are derived only after both the exaggeration and the plot
                        // scale have passed their checks.
                        SetScaleHandV();
                    }
                    else
                    {
                        // In the first pass, slots 1 to 4 are skipped, leaving field at 5.
                        field += 4;
                    }

                    // The fast command's array ends its meaningful values at the text style, so
                    // everything from the cross-section flag on is skipped. crossSection stays
                    // false as ToolStart set it, and store keeps its earlier value.
                    if (Ex != "Terrain.Section.Fast")
                    {
                        // Steps over slot 5, which is never read.
                        field++;
                        this.crossSection = CommonSettings.CurrentSettings.BooleanValue(data[field++]);
                        // Form controls 7 to 12 are enabled or disabled with the cross-section
                        // flag on each pass.
                        InputForm.EnableControl(7, -1, crossSection);
                        InputForm.EnableControl(7+1, -1, crossSection);
                        InputForm.EnableControl((7 + 1) + 1, -1, crossSection);
                        InputForm.EnableControl(((7 + 1) + 1) + 1, -1, crossSection);
                        InputForm.EnableControl(((7 + 1) + 1) + 1, -1, crossSection);
                        InputForm.EnableControl((((7 + 1) + 1) + 1) + 1, -1, crossSection);
                        InputForm.EnableControl(((((7 + 1) + 1) + 1) + 1) + 1, -1, crossSection);
                        if (!crossSection)
                        {
                            // Turning cross sections off zeroes the distances and the store flag,
                            // so CreateSection searches with width 0 and queues no points.
                            this.offsetLeft = this.offsetRight = this.separation = 0;
                            this.store = false;
                        }
                        else
                        {
                            if (loop == 2)
                            {
                                this.separation = App.PgmSet.DistanceValue(data[field++]);
                                // Separation must be from 0.01 to 1000 and each offset from 0.5 to
                                // 1000; a failing value is reported against its own slot.
                                if ((this.separation < 0.01) || (this.separation > 1000)) throw new Exception(PDN_Resources.GetString("mc.Error.Section.Sep.Range"));
                                this.offsetLeft = App.PgmSet.DistanceValue(data[field++]);
                                if ((this.offsetLeft < 0.5) || (this.offsetLeft > 1000)) throw new Exception(PDN_Resources.GetString("mc.Error.Section.Offset.Range"));
                                this.offsetRight = App.PgmSet.DistanceValue(data[field++]);
                                if ((this.offsetRight < 0.5) || (this.offsetRight > 1000)) throw new Exception(PDN_Resources.GetString("mc.Error.Section.Offset.Range"));
                            }
                            else
                            {
                                // In the first pass, slots 7 to 9 are jumped to reach the store
                                // flag at slot 10.
                                field += 3;
                            }
                            this.store = CommonSettings.CurrentSettings.BooleanValue(data[field++]);
                            // Controls 11 and 12 hold the point codes and are enabled only while
                            // store is set.
                            InputForm.EnableControl(11, -1, store);
                            InputForm.EnableControl(11 + 1, -1, store);
                            this.codeLeft = data[field++];
                            this.codeRight = data[field++];
                        }
                    }

                }
                // Reached only when no check threw; the finally block treats 99 as success.
                field = 99;
            }
            catch (Exception e)
            {
                if (ValidInputForm()) InputForm.SendCommand("InputForm.StoreLocked.True");
                // field was already advanced past the bad slot, so field - 1 names the slot that
                // failed.
                ToolError(field - 1, e.Message);
            }
            finally
            {
                // On success, store is unlocked on the form, and the accepted values are written
                // into the object returned by App.PgmSet.GetSectionStyle: each number as text with
                // three decimals, and its name cleared.
                if (field >= 99)
                {
                    if (ValidInputForm() && !InputForm.IsValid("StoreLocked")) InputForm.SendCommand("InputForm.StoreLocked.True");
                    bool st = true;
                    if (ValidInputForm()) InputForm.SendCommand("InputForm.StoreLocked." + (!st ? "True" : "False"));
                    results = st;
                    if (results)
                    {
                        currentSelectionActive = GetSelection(drawArea);
                        CommonSettings.SectionStyle sectionData = App.PgmSet.GetSectionStyle;
                        sectionData.name = "";
                        sectionData.scalePlot = App.PgmSet.NumberText(this.plotTextScale, 3);
                        sectionData.scaleExageration = App.PgmSet.NumberText(this.verticalExageration, 3);
                        sectionData.startchainage = App.PgmSet.NumberText(this.startChainage, 3);
                        sectionData.textstylename= this.textStyleName;
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Create a new object.
        /// </summary>
        /// <param name="drawArea"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool results=false;
            int hit = 0;
            if (GetInputData(drawArea, data))
            {
                // The layer key stays -1 when there is no form or no point-selection entry, as in
                // the fast path.
                long layerKey = -1;
                ControlBase.ListEntityBase li = null;
                if (ValidInputForm())
                {
                    li = (ControlBase.ListEntityBase)InputForm.GetListEntity("PointSelection");
                    if (li != null) layerKey = li.Key;
                }
                JaltaRa.VectorPathBase vectorPath = new JaltaRa.VectorPathBase();

                Layer layer = drawArea.LayerMng.GetLayerByID(layerKey);

                // An internal layer supplies the whole path, and its full name becomes the section
                // title.
                if (layer != null && layer.LayerInternal)
                {
                    DrawPath path = new DrawPath(layer, false);
                    vectorPath.CopyPath(path);
                    sectionTitle = layer.GetFullStringName(true);
                }
                else
                {
                    // Otherwise a range selection built from the list entry is used if it selects
                    // anything. Failing that, the current selection's path is taken and its title
                    // written into sectionTitle.
                    if (li != null && drawArea.CreateRangeSelection(li, false) > 0)
                    {
                        drawArea.LayerMng.GetSelectedPath(vectorPath);
                    }
                    else
                    {
                        drawArea.LayerMng.GetSelectedPath(vectorPath, true, ref sectionTitle);
                    }

                }

                App.PgmSet.GetGeneralSettings.TextScale = (int)plotTextScale;
                drawArea.SaveCursor();
                results = this.CreateSection(drawArea, ref hit, vectorPath);
            }
            // hit stays 0 when the input is rejected or no terrain intersection is found. In that
            // case a not-found message shows and the form stays open; otherwise the form closes.
            if (hit <= 0)
            {
                DisplayMessage(drawArea, "mc.Error.SectionTerrainNotFound");
            }
            else
            {
                if (ValidInputForm()) InputForm.Close();
            }
            return results;
        }

        /// <summary>
        /// Fills datums and sections from SectionManager, then writes every section into one
        /// LandXML object and pastes it. hit is set to the path's point count only when the first
        /// load finds intersections. The method always returns true.
        /// </summary>
        private bool CreateSection(DrawAreaControl drawArea, ref int hit, JaltaRa.VectorPathBase path)
        {
            sectionMng = new SectionManager(drawArea);
            datums = new ArrayList();
            sections = new ArrayList();
            ArrayList sp = new ArrayList();

            // Missing or unparsable names fall back to 12 and 20.
            sectionDatumSpacing = GetStaticTextSpacing(drawArea.NameMng, "Section.Datum.Spacing", "12");
            sectionToSectionSpacing = GetStaticTextSpacing(drawArea.NameMng, "Section.XSect.Spacing", "20");
            AddStaticText(drawArea.NameMng, "Datum.Text", "DATUM RL {0}");
            AddStaticText(drawArea.NameMng, "Section.Title.Prefix", "SECTION: ");
            AddStaticText(drawArea.NameMng, "XSection.Title.Prefix", "CH: ");
            AddStaticText(drawArea.NameMng, "Chainage.Text", "CH: {0}{1}");
            AddStaticText(drawArea.NameMng, "Natural.RL.Text", "RL: {0}");
            AddStaticText(drawArea.NameMng, "Design.RL.Text", "{0}");

            // Reset on each run so the first cross section is placed relative to this run's long
            // section only.
            highestNorthing = -999999;
            lowestEasting = 0;

            float txtSpace = GetHeight(drawArea.NameMng.GetTextStyleProperties(textStyleName));

            sectionMng.SetLongSectionPath(path);

            double searchWidth = 0;
            // The first load uses the separation as its search width only when cross sections are
            // wanted.
            if (crossSection) searchWidth = this.separation;
            if (sectionMng.LoadIntersectingPoints(false, 0, searchWidth))
            {
                // Index 0 of sections and datums is always the long section. Cross sections follow
                // in the order their paths were created. A cross-section path that crosses no
                // terrain still adds its entry, so each entry keeps its path's index.
                hit = path.Count;
                ArrayList items = new ArrayList();
                datums.Add(sectionMng.SortPointsAndGetDatum(App.PgmSet.NULLHeightWorld, items));
                this.sections.Add(items);

                if (crossSection)
                {
                    // CreateCrossSectionPaths returns how many paths it made; each path is then
                    // loaded with a search width of 0.
                    int xs = sectionMng.CreateCrossSectionPaths(this.startChainage, this.separation, this.offsetLeft, this.offsetRight);
                    for (int i = 0; i < xs; i++)
                    {
                        if (sectionMng.LoadIntersectingPoints(true, i, 0))
                        {
                            items = new ArrayList();
                            datums.Add(sectionMng.SortPointsAndGetDatum(App.PgmSet.NULLHeightWorld, items));
                            this.sections.Add(items);
                        }
                    }
                }
                LandXMLManager lxmng = new LandXMLManager(App.PgmSet);
                LandXML lx = new LandXML(App.PgmSet);
                lx.CreateApplication(drawArea.NameMng.GetNameString("Company.Name"),
                    drawArea.NameMng.GetNameString("Company.Website"),
                    drawArea.NameMng.GetNameString("Company.Contact"),
                    drawArea.NameMng.GetNameString("Company.Contact.Email"));
                lx.CreateProject(drawArea.DocMng.FileNameNotNull, "valroNia.Edit.Copy");
                lx.CreateUnits();

                bool doIt = false;
                int indx = 0;
                // Vertical gap between stacked sections is text height × 20 × 1000 / scaleV. A
                // height of 2.5 with plot scale 500 and exaggeration 1 gives scaleV 2000 and a gap
                // of 25.
                double spacing = txtSpace * 20f * (1000.0D / scaleV);
                double ydelta = spacing;
                PointD basePoint = new PointD(0, 0);
                uint pointNo = lx.GetFirstNewPointNumber();
                foreach (ArrayList section in this.sections)
                {
                    double datum = (double)datums[indx];
                    // Sections whose datum is 999999 or more are not drawn, but the point number
                    // and the index still advance, so datums and sections stay aligned.
                    if (datum < 999999)
                    {
                        if (indx == 0)
                        {
                            // Only the long section's result sets doIt, so the paste below happens
                            // only when the long section was drawn.
                            doIt = this.LoadXMLClip(drawArea, lx, section, datum, false, basePoint, pointNo, startChainage, 0);
                        }
                        else
                        {
                            // sections entry 1 is taken as cross-section path 0, hence indx - 1.
                            double currentStartChainage = sectionMng.GetReferenceChainage(indx - 1);
                            // Each cross section starts at the previous section's first x and one
                            // gap above the highest profile point drawn so far.
                            basePoint.Copy(lowestEasting, highestNorthing + ydelta);
                            // Labels run as num / 1000 minus offsetLeft. With an offset of 10, an
                            // item at num 10000 reads 0 and gets the cross-section title.
                            this.LoadXMLClip(drawArea, lx, section, datum, true, basePoint, pointNo, 0 - offsetLeft, currentStartChainage);
                            // The first and last points of each cross section with at least two
                            // points are queued as a left/right pair for StoreNewPoints.
                            if (store && section.Count > 1)
                            {
                                sp.Add(section[0]);
                                sp.Add(section[section.Count - 1]);
                            }
                        }
                    }
                    // A fresh number is drawn from the LandXML object before the next section.
                    pointNo = lx.GetNextNewPointNumber();
                    indx++;
                }
                // The scales are written to the job summary on every run that finds intersections,
                // whether or not anything is pasted.
                StoreJobSummary(drawArea);
                if (store) StoreNewPoints(drawArea, sp);
                // The LandXML text goes to the clipboard and an Edit.Paste command is posted, so
                // the drawing receives it through the normal paste.
                if (doIt)
                {
                    drawArea.ClipMng.CopyData(lxmng.SaveLandXMLString(lx));
                    drawArea.PostCommand("Edit.Paste");
                }
            }
            // The templates are dropped after each run; AddStaticText recreates the dictionaries
            // on the next run.
            staticTexts.Clear();
            staticTextFormats.Clear();
            staticTexts = null;
            staticTextFormats = null;
            return true;
        }

        /// <summary>
        /// scaleH = 1000 × 1000 / plotTextScale and scaleV = scaleH / verticalExageration. Plot
        /// scale 250 with exaggeration 2 gives scaleH 4000 and scaleV 2000; scale 1000 with
        /// exaggeration 1 leaves both at 1000.
        /// </summary>
        private void SetScaleHandV()
        {
            scaleH = 1000D;
            scaleV = 1000D;
            if (!(SurveyMaths.isequal(plotTextScale, 1000.0D))) { scaleH = scaleH * (1000.0D / plotTextScale); scaleV = scaleV * (1000.0D / plotTextScale); }
            if (!(SurveyMaths.isequal(verticalExageration, 1.0D))) scaleV /= (float)verticalExageration;
        }

        /// <summary>
        /// Recomputes the scales and saves them as the long-section scales of the job summary
        /// inside one undo step. The step is committed even when no summary is found.
        /// </summary>
        private void StoreJobSummary(DrawAreaControl drawArea)
        {
            using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Update.JobSummary"))
            {
                CurrentSettingsJob jobsummary = null;
                if (drawArea.MCDMng.GetJobSummary(ref jobsummary))
                {
                    if (jobsummary != null)
                    {
                        SetScaleHandV();
                        jobsummary.ScaleLongH = App.PgmSet.NumberText(scaleH, 3);
                        jobsummary.ScaleLongV = App.PgmSet.NumberText(scaleV, 3);
                        drawArea.MCDMng.SaveJobSummary(jobsummary, false);
                    }
                }
                UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
            }
        }

        /// <summary>
        /// points holds left/right pairs from CreateSection. Each point becomes a new point coded
        /// codeLeft or codeRight on the active layer, and after each right point a line joins the
        /// pair if both got a non-zero number. The undo step is committed only if at least one
        /// point was handled; otherwise it is cancelled.
        /// </summary>
        private void StoreNewPoints(DrawAreaControl drawArea, ArrayList points)
        {
            PointDuplicates pd = new PointDuplicates();
            PointEditorTool pet = new PointEditorTool(drawArea);
            DataRecorder.InstrumentSetup inst = new DataRecorder.InstrumentSetup();
            pd.ConfigureCutPasteXML(drawArea.mcd.GetNextAvailablePointNo(), App.PgmSet.NULLHeightWorld, App.PgmSet.DefaultStringPointCode); //configure duplicate attributes
            pd.CurrentLayerid = drawArea.ActiveLayerID();							//set the current layer for the new point
            pd.SourceOfData = NewPointDataSource.LandXML;			//set the source of the new point data
            pd.AllowDuplicates = true;
            pd.AllowDuplicateLinesByLayer = false;
            pd.CodeToLayer = true;
            pd.CodeToLineArc = false;
            pd.CodePreserveAll = true;
            pd.TargetOfData = NewPointDataTarget.PointsAndLayers;		//set the target of the new point

            using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Terrain.Section"))
            {

                // isL flips on every point, so even positions are left and odd positions are
                // right; lpts holds the two numbers of the current pair.
                bool isL = true;
                bool dnf = false;
                int cnt = 0;
                uint[] lpts = new uint[2];
                PointD pL = new PointD();
                PointD pR = new PointD();

                foreach (TrianglePointHeight tpl in points)
                {
                    if (isL) { pL.Copy(tpl.x, tpl.y); } else { pR.Copy(tpl.x, tpl.y); }

                    Observation obs = new Observation();
                    pd.SetObservationPointAttributes(obs, tpl.x, tpl.y, isL ? codeLeft : codeRight);
                    // CreateNewPoint is repeated while the duplicate check asks for another try
                    // and has not set dnf.
                    do
                    {
                        pet.CreateNewPoint(drawArea, inst, obs, pd);	//save the new point
                    }
                    while (pet.DuplicatePointProcess(drawArea, inst, obs, pd, ref dnf) && !dnf);

                    lpts[isL ? 0 : 1] = obs.ptno;
                    cnt++;
                    isL = !isL;
                    // isL is true again right after a right-hand point, which closes a pair.
                    if (isL && lpts[0] != 0 && lpts[1] != 0)
                    {
                        drawArea.LayerMng.AddObjectToDrawingAndMC(new DrawLine(drawArea, pL, pR, lpts));
                    }
                }

                if (cnt > 0)
                    UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                else
                    UndoRedoManager.CancelAndUnlock(drawArea.DrawingUnLock());
            }
        }

        /// <summary>
        /// Draws one section into lx. For each sorted item it adds two points: one on the base line
        /// at basePoint.Y, and one above it raised by the height over the lowered datum. It then
        /// labels them and joins them with lines. crossOrLong selects the cross-section layer and
        /// title handling. The method updates highestNorthing and lowestEasting for placing the
        /// next section and always returns true.
        /// </summary>
        private bool LoadXMLClip(DrawAreaControl drawArea, LandXML lx, ArrayList sortedItems, double datum, bool crossOrLong,
            PointD basePoint, uint pointNo, double currentStartChainage, double refChainage)
        {
            string[] textStyle = drawArea.NameMng.GetTextStyleProperties(this.textStyleName);
            // Layer names come from the name manager, with LSECT and XSECT as defaults.
            string layerName = drawArea.NameMng.GetNameString("Section.Layer", "LSECT");
            string naturalCode = App.PgmSet.GetGeneralSettings.TextPointCode;
            if (crossOrLong) layerName = drawArea.NameMng.GetNameString("XSection.Layer", "XSECT");

            // natural holds the base-line points and design holds the raised points, both keyed by
            // point number in the order they were created.
            Dictionary<uint, PointD> natural = new Dictionary<uint, PointD>();	//break away lines from the pts
            Dictionary<uint, PointD> design = new Dictionary<uint, PointD>();

            CgPoints cgPoints = null;
            PlanFeatures planFeatures = null;
            PlanFeature planFeature = null;
            CoordGeom cogo = null;


            cgPoints = lx.CreateCgPoints("", "", "", true);

            int pointsCreated = 0;
            int index = 1;
            double easting = 0;
            double xmax = 0;
            double baseYminCgPt = 0;

            planFeatures = lx.CreatePlanFeatures(layerName, true);
            planFeatures.Feature = FeatureManager.CreateSingleFeature(FeatureManager.FeatureType.LayerDefinition, layerName,
                new string[] { "name", layerName });
            planFeature = lx.CreatePlanFeature("", planFeatures);

            cogo = lx.CreateCoordGeom("", "", planFeature);

            int i = 0;
            // The scaleH factors cancel, so ytot = text height × datum spacing ÷ exaggeration.
            // Height 2.5, spacing 12 and exaggeration 2 give 15, so a datum of 103.7 becomes 88.7,
            // then 89 after rounding.
            double ytot = GetHeight(textStyle) * this.sectionDatumSpacing * (scaleH / 1000.0D) * (1000.0D / scaleH);
            ytot *= (1.0 / verticalExageration);
            datum = datum - ytot;
            datum = Math.Round(datum, 0);

            foreach (TrianglePointHeight tdl in sortedItems)
            {
                // Horizontal position is num ÷ scaleH; with scaleH 4000, an item at 2000 lies 0.5
                // to the right of the base point.
                easting = (tdl.num / scaleH);
                PointD posn = new PointD(basePoint.X + easting, basePoint.Y);
                lx.CreateCgPoint(pointNo, posn, naturalCode, cgPoints);
                //save for lines
                natural.Add(pointNo, posn);
                pointsCreated++;

                if (pointsCreated == 1)
                {
                    lowestEasting = posn.X;
                    baseYminCgPt=posn.Y;
                }

                PointD posn2 = new PointD(posn);
                pointNo = lx.GetNextNewPointNumber();
                // Items without a valid height keep their raised point on the base line. With
                // scaleV 2000, a height of 94 over datum 89 raises the point by 5 × 0.5 = 2.5.
                if (App.PgmSet.IsValidHeight(tdl.heightNs)) posn2.Y += (tdl.heightNs - datum) * (1000.0D / scaleV);
                lx.CreateCgPoint(pointNo, posn2, naturalCode, cgPoints);
                //save for lines
                design.Add(pointNo, posn2);
                pointsCreated++;

                // Tracks the tallest raised point for stacking later sections and the rightmost x
                // for centring the title.
                if (posn2.Y > highestNorthing) highestNorthing = posn2.Y;
                if (posn2.X > xmax) xmax = posn2.X;

                // pointsCreated reaches 2 only on the first item, so the datum label is written once per
                // section.
                if (pointsCreated < 3) AddText(GetStaticText("Datum.Text", App.PgmSet.HeightRLText(datum)), posn, "90", this.tl, textStyle, lx, planFeatures, 0.75);

                double chainage = tdl.num / 1000.0;
                // chainage = num ÷ 1000 plus the start chainage, so num 2500 with a start of 100
                // reads 102.5.
                chainage += currentStartChainage;
                if (crossOrLong && SurveyMaths.iszero(chainage))
                {
                    // The cross-section title goes one step of 1000 ÷ scaleH below the
                    // zero-chainage point, at three times the text height.
                    PointD p = new PointD(posn.X, posn.Y - (1D * (1000.0D / scaleH)));
                    AddText(GetStaticText("XSection.Title.Prefix", App.PgmSet.DistanceChainageText(refChainage)), p, "90", this.tc, textStyle, lx, planFeatures, 3);
                }

                string ch = App.PgmSet.DistanceChainageText(chainage);
                string ht = App.PgmSet.HeightRLText(tdl.heightNs);
                // Only the first label hangs from its top-left corner; later labels sit on their
                // bottom-left corner.
                string bltl = i == 0 ? this.tl : this.bl;
                if (App.PgmSet.IsValidHeight(tdl.heightNs))
                {
                    AddText(ch + " " + ht, posn, "0", bltl, textStyle, lx, planFeatures);
                }
                else
                {
                    AddText(ch, posn, "0", bltl, textStyle, lx, planFeatures);
                }

                pointNo = lx.GetNextNewPointNumber();
                i++;
            }

            // The long section's title is centred between its first and rightmost x and placed
            // below the base line.
            if (!crossOrLong)
            {
                //add section text
                PointD p = new PointD((lowestEasting+xmax)/2.0D, baseYminCgPt - (1D * (1000.0D / scaleH)));
                AddText(GetStaticText("Section.Title.Prefix", sectionTitle), p, "90", this.tc, textStyle, lx, planFeatures, 3);
            }

            int ctr = 0;
            // Pairs the n-th key of natural with the n-th key of design, relying on both
            // dictionaries listing keys in the order they were added.
            uint[] n = new uint[design.Keys.Count];
            design.Keys.CopyTo(n, 0);

            PointD saveP = null;
            PointD savePidx = null; uint saveId = 0;
            uint saveIdd = 0;

            foreach (uint idx in natural.Keys)
            {
                uint d = n[ctr++];
                lx.CreateLocation(idx, planFeature);
                lx.CreateLocation(d, planFeature);

                //add Line
                PointD np = natural[idx];
                PointD dp = design[d];
                // Where the raised point lies on the base line, no lines are made and the saved
                // previous points are kept, so the next valid item joins back to the last valid
                // one.
                if (!np.IsEqual(dp))
                {
                    lx.CreateLine(ref index, idx, d, np, dp, cogo);

                    // After the first valid item, each new item adds a base-line segment and a
                    // profile segment back to the previous valid item.
                    if (saveP != null)
                    {
                        lx.CreateLine(ref index, saveId, idx, saveP, np, cogo);
                    }
                    if (savePidx != null)
                    {
                        lx.CreateLine(ref index, saveIdd, d, savePidx, dp, cogo);
                    }

                    saveP = new PointD(np);
                    saveId = idx;
                    savePidx = new PointD(dp);
                    saveIdd = d;
                }
                if (savePidx != null && savePidx.Y > highestNorthing) highestNorthing = savePidx.Y;
            }

            return true;
        }

        private void AddText(string text, PointD location, string rotation, string justify, string[] textStyleProperties,
            LandXML lx, PlanFeatures planFeatures)
        {
            AddText(text, location, rotation, justify, textStyleProperties, lx, planFeatures, 1.0);
        }
        /// <summary>
        /// Adds one text feature to planFeatures using the shared style array, which is edited in
        /// place. The values after rotation and justify are overwritten and stay that way. A height
        /// scaled by fact (3 turns 2.5 into 7.5) is put back afterwards, so later labels use the
        /// normal height.
        /// </summary>
        private void AddText(string text, PointD location, string rotation, string justify, string[] textStyleProperties,
            LandXML lx, PlanFeatures planFeatures,double fact)
        {
            //create the text
            PlanFeature textFeature = lx.CreatePlanFeature("mcText", planFeatures);
            lx.CreateTextLocation(location.X, location.Y, textFeature);
            lx.CreateFieldNote(text, textFeature);

            string ht = "";
            bool mulIt = false;
            if (!SurveyMaths.isequal(fact, 1.0)) mulIt = true;

            // The array holds alternating keys and values, so keys are checked only up to the
            // second-last slot.
            for (int j = 0; j < textStyleProperties.Length - 1; j++)
            {
                if (textStyleProperties[j] == "rotation") textStyleProperties[j + 1] = rotation;
                if (textStyleProperties[j] == "justify") textStyleProperties[j + 1] = justify;
                if (mulIt && textStyleProperties[j] == "height")
                {
                    ht=textStyleProperties[j + 1]; 
                    double v = 0;
                    if (double.TryParse(ht, out v))
                    {
                        v *= fact;
                        textStyleProperties[j + 1] = v.ToString();
                    }
                }
            }
            lx.CreatePlanFeatureFeature(textStyleProperties, textFeature);

            //reset text style change - height
            if (mulIt)
            {
                // ht still holds the original height text even if parsing failed, so restoring it
                // then leaves the value unchanged.
                for (int j = 0; j < textStyleProperties.Length - 1; j++)
                {
                    if (textStyleProperties[j] == "height") { textStyleProperties[j + 1] = ht; break; }
                }
            }
        }

        /// <summary>
        /// Scans the key/value style array for height. If none is found, or the last height fails
        /// to parse, the result is 0.
        /// </summary>
        private float GetHeight(string[] textStyleProperties)
        {
            double results = 0;
            for (int j=0;j<textStyleProperties.Length-1;j++)
            {
                if (textStyleProperties[j] == "height") double.TryParse(textStyleProperties[j+1],out results);
            }
            return (float)results;
        }

        /// <summary>
        /// Known keys with a {0} template are formatted, so DATUM RL {0} with 89 gives DATUM RL 89.
        /// Other templates get the data appended after a space, and unknown keys return the data
        /// unchanged.
        /// </summary>
        private string GetStaticText(string textKey, string data)
        {
            string results = data;
            if (staticTexts.ContainsKey(textKey)) 
            { 
                string a = staticTexts[textKey];
                if (staticTextFormats[textKey])
                    results = string.Format(a, data);
                else
                    results = a + " " + data;
            }       
            return results;
        }
        /// <summary>
        /// Stores a template for a key from the name manager, falling back to the given default
        /// when the lookup is empty or returns the key itself. A later call for the same key
        /// replaces the earlier template.
        /// </summary>
        private void AddStaticText(SpecialNameManager names, string textKey, string defaultText)
        {
            if (this.staticTexts == null)
            {
                staticTexts = new Dictionary<string, string>();
                staticTextFormats = new Dictionary<string, bool>();
            }
            string a = names.GetNameString(textKey);
            if (string.IsNullOrEmpty(a) || a == textKey) a = defaultText;
            bool doFormat = false;
            if (a.Contains("{0}")) doFormat = true;            
            if (staticTexts.ContainsKey(textKey))
                staticTexts[textKey] = a;
            else
                this.staticTexts.Add(textKey, a);

            if (staticTextFormats.ContainsKey(textKey))
                staticTextFormats[textKey] = doFormat;
            else
                this.staticTextFormats.Add(textKey, doFormat);
        }
        /// <summary>
        /// Parses a spacing from the name manager. An empty, echoed or unparsable value falls back
        /// to the default, which must itself parse.
        /// </summary>
        private double GetStaticTextSpacing(SpecialNameManager names, string textKey, string defaultText)
        {
            double results=0;

            string a = names.GetNameString(textKey);
            if (string.IsNullOrEmpty(a) || a == textKey) a = defaultText;
            if (!double.TryParse(a, out results))
            {
                results = double.Parse(defaultText);
            }
            return results;
        }

        /// <summary>
        /// Mouse Up event - handled by child.
        /// </summary>
        /// <param name="drawArea"></param>
        public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
        {
            drawArea.BackTrackMouseD(e.Location);
            SetCurrentEditControl();
            if (!BreakCurrentAction)
            {
                if (ValidInputForm())
                {

                    // Prefers a line under the cursor and falls back to a two-point arc; the found
                    // entity becomes CurrentEntity after everything is unselected.
                    Entity entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
                    if (entity == null) entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));

                    drawArea.LayerMng.UnSelectAll(true);
                    if (entity != null) CurrentEntity = entity;
                }

                if (RefreshInputForm)
                {
                    base.ToolReDraw(drawArea);
                    if (ValidInputForm()) InputSetFocusToControl(InputDataKey);
                }
                ToolReDraw(drawArea);
            }
            // Cleared on every mouse up, so one break skips only one release.
            BreakCurrentAction = false;
        }

        /// <summary>
        /// Mouse Move event - handled by child.
        /// </summary>
        /// <param name="drawArea"></param>
        public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            SetCursor(drawArea);
            PointD ptMouseLocD = drawArea.BackTrackMouseD(e.Location);
            JaltaRa.PointI ptMouseLoc = new JaltaRa.PointI(e.Location);

            if (currentSelectionActive)
            {

                // While the current selection drives the path, the entity picked on mouse up is
                // reselected on each move: its whole internal layer if it belongs to one,
                // otherwise the object alone.
                if (CurrentEntity != null && !CurrentEntity.Selected)
                {
                    Layer layer = drawArea.LayerMng.GetLayerByID(CurrentEntity.LayerID);
                    if (layer != null && layer.IsValidInternalLayer())
                    {
                        drawArea.LayerMng.SelectInternalLayer(CurrentEntity.LayerID, true);
                    }
                    else
                    {
                        drawArea.LayerMng.SelectObject(CurrentEntity);
                    }
                }
                SnapGuidePoint(drawArea, ptMouseLoc, ref ptMouseLocD);
            }
            drawArea.ViewRefresh();
        }

        /// <summary>
        /// Reset the input tracker.
        /// </summary>
        /// <param name="drawArea"></param>
        public override void TrackerReset(DrawAreaControl drawArea)
        {

        }
    }
}
