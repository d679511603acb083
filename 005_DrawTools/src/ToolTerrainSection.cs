/*
 * Builds a height profile along a selected path, plus optional cross sections at a fixed spacing,
 * and turns them into a LandXML document that is pasted into the drawing. ToolStart either opens
 * the input form or, for the fast command, passes stored section-style values straight to
 * NewEntity. NewEntity validates through GetInputData, collects the path and calls CreateSection.
 * CreateSection gets sorted intersection points and datums from SectionManager, and LoadXMLClip
 * lays out each section as base and top points, lines and labels. Each cross section is placed
 * above the previous one through the shared highestNorthing and lowestEasting fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using File_MCD;
using File_MCD.LX;
using ResourcesBase;
using ControlBase;
using Base.Drawing;
using ControlBase.CaldeLin;
using JaltaRa;
using JaltaRa.DataRecorder;
using CommonSettings;
using DrawTools.App;

namespace DrawTools
{
	internal class ToolTerrainSection : ToolLine
	{
		/// <summary>
		/// Plot scale entered on the form; 0 becomes 250 and the accepted range is 1 to 10000.
		/// SetScaleHandV turns it into scaleH and scaleV.
		/// </summary>
		private double plotTextScale = 250.0;

		private double verticalExageration = 1.0;

		/// <summary>
		/// Drawing scale factors, rebuilt by SetScaleHandV. LoadXMLClip divides distances by scaleH
		/// and multiplies height differences by 1000/scaleV.
		/// </summary>
		private double scaleH = 1000.0;

		private double scaleV = 1000.0;

		/// <summary>
		/// Chainage given to the first long-section station; cross sections use -offsetLeft
		/// instead.
		/// </summary>
		private double startChainage;

		/// <summary>
		/// Set only from the form. The fast path forces it false, so no cross sections are built
		/// there.
		/// </summary>
		private bool crossSection;

		private double separation;

		private double offsetLeft;

		private double offsetRight;

		private double sectionDatumSpacing = 15.0;

		private double sectionToSectionSpacing = 20.0;

		/// <summary>
		/// When true, the end points of each cross section become real points and are joined by a
		/// line in StoreNewPoints.
		/// </summary>
		private bool store;

		/// <summary>
		/// Running maximum Y of the top points in every clip laid out so far. CreateSection resets
		/// it to -999999 and places each later cross section one sectionGap above it.
		/// </summary>
		private double highestNorthing;

		/// <summary>
		/// X of the first datum point in the most recently laid-out clip; it becomes the left edge
		/// of the next cross section.
		/// </summary>
		private double lowestEasting;

		private string textStyleName = "Standard";

		private string codeLeft = "";

		private string codeRight = "";

		private string sectionTitle = "";

		/// <summary>
		/// Result of GetSelection. While true, OnMouseMove keeps CurrentEntity selected and snaps
		/// to lines.
		/// </summary>
		private bool currentSelectionActive;

		/// <summary>
		/// Label templates keyed by name, paired by key with staticTextFormats, which records
		/// whether the template holds {0}. CreateSection sets both to null at its end, and
		/// AddStaticText recreates them on the next run.
		/// </summary>
		private Dictionary<string, string> staticTexts = new Dictionary<string, string>();

		private Dictionary<string, bool> staticTextFormats = new Dictionary<string, bool>();

		private ArrayList datums;

		private ArrayList sections;

		private SectionManager sectionMng;

		/// <summary>
		/// Short justification names read from the anchor manager in ToolStart (top-left,
		/// bottom-left, top-centre) and passed through to every text style.
		/// </summary>
		private string tl = "";

		private string bl = "";

		private string tc = "";

		public ToolTerrainSection(AppManager Appin)
			: base(Appin)
		{
		}

		/// <summary>
		/// Used when the tool is created with preset data and a form type; ToolType later selects
		/// the form that ToolStart builds.
		/// </summary>
		public ToolTerrainSection(AppManager Appin, string data, int type)
			: base(Appin)
		{
			Ex = data;
			ToolType = type;
		}

		public override void Initial()
		{
			base.Initial();
			// Three steps, point snap only and no new points; ToolStart overrides both snap
			// settings again.
			Steps = 3;
			AddFirstMenuName("Terrain.Section");
			AllowNewPoint = false;
			SnapPoint = SnapTypeAllowed.PointSnap;
			SnapGrid = SnapTypeAllowed.NoSnap;
			AllowObjectSelectionMenu = true;
			UseExtendedDataEntry = false;
		}

		public override void ToolStart(string func, DrawAreaControl drawArea)
		{
			base.ToolStart(func, drawArea);
			SnapGrid = SnapTypeAllowed.NoSnap;
			SnapPoint = SnapTypeAllowed.NoSnap;
			Ex = "";
			// The fast command skips the form and reuses the stored section style. The array
			// follows the form layout: index 1 exaggeration, 2 plot scale, 3 start chainage "0", 4
			// text style. Ex is set only for the duration of the call so that GetInputData skips
			// the cross-section fields.
			if (func == "Terrain.Section.Fast")
			{
				Ex = func;
				SectionStyle sectionStyle = App.PgmSet.GetSectionStyle;
				crossSection = false;
				NewEntity(drawArea, new string[9]
				{
					"Store",
					sectionStyle.scaleExageration,
					sectionStyle.scalePlot,
					"0",
					sectionStyle.textstylename,
					"",
					"false",
					"",
					""
				});
				Ex = "";
				return;
			}
			// The form starts store-locked; GetInputData unlocks it after the input has been
			// parsed.
			InputForm = drawArea.FormFactory.CreateForm(ToolType);
			InputForm.SendCommand("InputForm.StoreLocked.True");
			InputForm.SendCommand("InputForm.LockActive.True");
			if (drawArea.LayerMng.IsEntitySelected(null))
			{
				InputForm.SendCommand("InputForm.DefaultToSelected.True");
			}
			InputForm.SetExtraData("List", drawArea.ProfileMng.GetSettingsList("Text.Styles"));
			tl = drawArea.AnchorManager.GetShortName(6L);
			bl = drawArea.AnchorManager.GetShortName(0L);
			tc = drawArea.AnchorManager.GetShortName(7L);
			ToolShowFocusRefresh(drawArea);
			// Called on the base class because this class overrides TrackerReset with an empty
			// body, so the tracker is reset only here.
			base.TrackerReset(drawArea);
			currentSelectionActive = GetSelection(drawArea);
		}

		/// <summary>
		/// Returns true when there is no form or no point-selection entry. A selection whose key is
		/// the layer current-selection key enables snapping to all lines and returns true; any
		/// other selection turns snapping off and returns false.
		/// </summary>
		public bool GetSelection(DrawAreaControl dac)
		{
			if (ValidInputForm())
			{
				ListEntityBase listEntity = (ListEntityBase)(object)InputForm.GetListEntity("PointSelection");
				if ((object)listEntity != null)
				{
					if (listEntity.Key == MC_Constants.LayerCurrentSelectionKey)
					{
						SnapPoint = SnapTypeAllowed.AllLinesSnap;
						return true;
					}
					SnapPoint = SnapTypeAllowed.NoSnap;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Reads the form array twice. Pass 1 reads only the two check boxes and enables their
		/// dependent controls, so the control states match the check boxes even when a numeric
		/// value in pass 2 throws. Pass 2 parses and range-checks indices 1 to 4 and 7 to 9; the
		/// booleans are at 6 and 10 and the codes at 11 and 12.
		/// </summary>
		public override bool GetInputData(DrawAreaControl drawArea, string[] data)
		{
			bool result = false;
			int dataIndex = 1;
			try
			{
				for (int i = 1; i < 3; i++)
				{
					dataIndex = 1;
					if (i == 2)
					{
						// A zero exaggeration is treated as 1. Anything outside 0.1 to 10.1
						// throws, and the catch reports it against this field.
						verticalExageration = App.PgmSet.NumberValue(data[dataIndex++]);
						if (SurveyMaths.iszero(verticalExageration))
						{
							verticalExageration = 1.0;
						}
						if (verticalExageration < 0.1 || verticalExageration > 10.1)
						{
							throw new Exception(PDN_Resources.GetString("mc.Error.Section.VerticalExag"));
						}
						plotTextScale = App.PgmSet.IntegerValue(data[dataIndex++]);
						if (SurveyMaths.iszero(plotTextScale))
						{
							plotTextScale = 250.0;
						}
						if (plotTextScale < 1.0 || plotTextScale > 10000.0)
						{
							throw new Exception(PDN_Resources.GetString("mc.Error.Section.Scale"));
						}
						startChainage = App.PgmSet.DistanceValue(data[dataIndex++]);
						textStyleName = data[dataIndex++];
						SetScaleHandV();
					}
					else
					{
						// Pass 1 moves past the four general fields (indices 1 to 4), and the
						// increment below also skips index 5, so the cross-section check box is
						// read from index 6.
						dataIndex += 4;
					}
					if (!(Ex == "Terrain.Section.Fast"))
					{
						dataIndex++;
						crossSection = CommonSettings.CurrentSettings.BooleanValue(data[dataIndex++]);
						// Controls dataIndex to dataIndex+5 (the separation, offset, store and
						// code inputs) follow the cross-section check box.
						InputForm.EnableControl(dataIndex, -1, crossSection);
						InputForm.EnableControl(dataIndex + 1, -1, crossSection);
						InputForm.EnableControl(dataIndex + 2, -1, crossSection);
						InputForm.EnableControl(dataIndex + 3, -1, crossSection);
						InputForm.EnableControl(dataIndex + 3, -1, crossSection);
						InputForm.EnableControl(dataIndex + 4, -1, crossSection);
						InputForm.EnableControl(dataIndex + 5, -1, crossSection);
						if (!crossSection)
						{
							// With cross sections off, separation and offsets are zeroed and
							// storing is off, so CreateSection loads only the long section.
							offsetLeft = (offsetRight = (separation = 0.0));
							store = false;
						}
						else
						{
							if (i == 2)
							{
								// Separation must lie in 0.01 to 1000 and each offset in 0.5 to
								// 1000. Because dataIndex is already advanced, dataIndex-1 in the
								// catch names the failing control.
								separation = App.PgmSet.DistanceValue(data[dataIndex++]);
								if (separation < 0.01 || separation > 1000.0)
								{
									throw new Exception(PDN_Resources.GetString("mc.Error.Section.Sep.Range"));
								}
								offsetLeft = App.PgmSet.DistanceValue(data[dataIndex++]);
								if (offsetLeft < 0.5 || offsetLeft > 1000.0)
								{
									throw new Exception(PDN_Resources.GetString("mc.Error.Section.Offset.Range"));
								}
								offsetRight = App.PgmSet.DistanceValue(data[dataIndex++]);
								if (offsetRight < 0.5 || offsetRight > 1000.0)
								{
									throw new Exception(PDN_Resources.GetString("mc.Error.Section.Offset.Range"));
								}
							}
							else
							{
								// Pass 1 skips the three distances without parsing them, so range
								// errors are raised only once, in pass 2.
								dataIndex += 3;
							}
							store = CommonSettings.CurrentSettings.BooleanValue(data[dataIndex++]);
							InputForm.EnableControl(dataIndex, -1, store);
							InputForm.EnableControl(dataIndex + 1, -1, store);
							codeLeft = data[dataIndex++];
							codeRight = data[dataIndex++];
						}
					}
				}
				// The value 99 marks a complete parse; the finally block only commits results when
				// it sees it.
				dataIndex = 99;
			}
			catch (Exception e)
			{
				if (ValidInputForm())
				{
					InputForm.SendCommand("InputForm.StoreLocked.True");
				}
				// dataIndex has already been post-incremented past the field being read, so
				// dataIndex-1 points the error at that field.
				ToolError(dataIndex - 1, e.Message);
			}
			finally
			{
				if (dataIndex >= 99)
				{
					if (ValidInputForm() && !InputForm.IsValid("StoreLocked"))
					{
						InputForm.SendCommand("InputForm.StoreLocked.True");
					}
					bool valid = true;
					if (ValidInputForm())
					{
						InputForm.SendCommand("InputForm.StoreLocked." + (!valid ? "True" : "False"));
					}
					result = valid;
					if (result)
					{
						currentSelectionActive = GetSelection(drawArea);
						// Writes the accepted values back into the section style object that the
						// fast command reads in ToolStart.
						SectionStyle sectionStyle = App.PgmSet.GetSectionStyle;
						sectionStyle.name = "";
						sectionStyle.scalePlot = App.PgmSet.NumberText(plotTextScale, 3);
						sectionStyle.scaleExageration = App.PgmSet.NumberText(verticalExageration, 3);
						sectionStyle.startchainage = App.PgmSet.NumberText(startChainage, 3);
						sectionStyle.textstylename = textStyleName;
					}
				}
			}
			return result;
		}

		public override bool NewEntity(DrawAreaControl drawArea, string[] data)
		{
			bool created = false;
			int hit = 0;
			if (GetInputData(drawArea, data))
			{
				// A layer id of -1 means no selection list was given. The path then comes from the
				// layer's own path when that layer is internal, otherwise from a range selection,
				// and failing both from the selected objects, which also supply the title.
				long layerId = -1L;
				ListEntityBase listEntityBase = null;
				if (ValidInputForm())
				{
					listEntityBase = (ListEntityBase)(object)InputForm.GetListEntity("PointSelection");
					if ((object)listEntityBase != null)
					{
						layerId = listEntityBase.Key;
					}
				}
				VectorPathBase vectorPathBase = new VectorPathBase();
				Layer layerByID = drawArea.LayerMng.GetLayerByID(layerId);
				if (layerByID != null && layerByID.LayerInternal)
				{
					DrawPath source = new DrawPath(layerByID, checkLimits: false);
					vectorPathBase.CopyPath(source, 0.0);
					sectionTitle = layerByID.GetFullStringName(includeLayerPath: true);
				}
				else if ((object)listEntityBase != null && drawArea.CreateRangeSelection(listEntityBase, false) > 0)
				{
					drawArea.LayerMng.GetSelectedPath(vectorPathBase);
				}
				else
				{
					drawArea.LayerMng.GetSelectedPath(vectorPathBase, layersNotDigitalMC: true, ref sectionTitle);
				}
				// Copies the plot scale into the general text scale, dropping any fraction, before
				// the section is created.
				App.PgmSet.GetGeneralSettings.TextScale = (int)plotTextScale;
				drawArea.SaveCursor();
				created = CreateSection(drawArea, ref hit, vectorPathBase);
			}
			// hit is set only when CreateSection found intersection points, so a zero count
			// reports that no terrain was found and leaves the form open.
			if (hit > 0)
			{
				if (ValidInputForm())
				{
					InputForm.Close();
				}
			}
			else
			{
				DisplayMessage(drawArea, "mc.Error.SectionTerrainNotFound");
			}
			return created;
		}

		/// <summary>
		/// Entry 0 of sections and datums is always the long section. Cross sections follow in
		/// creation order, and only those that loaded points are added. The sorted point lists are
		/// then laid out one after another into a single LandXML document, which is placed on the
		/// clipboard and pasted.
		/// </summary>
		private bool CreateSection(DrawAreaControl drawArea, ref int hit, VectorPathBase path)
		{
			sectionMng = new SectionManager(drawArea);
			datums = new ArrayList();
			sections = new ArrayList();
			ArrayList newPoints = new ArrayList();
			// Defaults of 12 and 20 apply when the name manager has no numeric value, replacing
			// the field initialisers.
			sectionDatumSpacing = GetStaticTextSpacing(drawArea.NameMng, "Section.Datum.Spacing", "12");
			sectionToSectionSpacing = GetStaticTextSpacing(drawArea.NameMng, "Section.XSect.Spacing", "20");
			// Must run before any GetStaticText call, because the dictionaries were set to null by
			// the previous run.
			AddStaticText(drawArea.NameMng, "Datum.Text", "DATUM RL {0}");
			AddStaticText(drawArea.NameMng, "Section.Title.Prefix", "SECTION: ");
			AddStaticText(drawArea.NameMng, "XSection.Title.Prefix", "CH: ");
			AddStaticText(drawArea.NameMng, "Chainage.Text", "CH: {0}{1}");
			AddStaticText(drawArea.NameMng, "Natural.RL.Text", "RL: {0}");
			AddStaticText(drawArea.NameMng, "Design.RL.Text", "{0}");
			highestNorthing = -999999.0;
			lowestEasting = 0.0;
			float textHeight = GetHeight(drawArea.NameMng.GetTextStyleProperties(textStyleName));
			sectionMng.SetLongSectionPath(path);
			// Along the long section, the separation is passed only when cross sections are
			// requested; otherwise it is 0.
			double sep = 0.0;
			if (crossSection)
			{
				sep = separation;
			}
			if (sectionMng.LoadIntersectingPoints(xSect: false, 0, sep))
			{
				hit = path.Count;
				ArrayList arrayList = new ArrayList();
				datums.Add(sectionMng.SortPointsAndGetDatum(App.PgmSet.NULLHeightWorld, arrayList));
				sections.Add(arrayList);
				if (crossSection)
				{
					// Builds cross-section paths every separation along the long section starting
					// at startChainage. Each path extends offsetLeft and offsetRight from the
					// line, and each one is loaded by its index.
					int count = sectionMng.CreateCrossSectionPaths(startChainage, separation, offsetLeft, offsetRight);
					for (int i = 0; i < count; i++)
					{
						if (sectionMng.LoadIntersectingPoints(xSect: true, i, 0.0))
						{
							arrayList = new ArrayList();
							datums.Add(sectionMng.SortPointsAndGetDatum(App.PgmSet.NULLHeightWorld, arrayList));
							sections.Add(arrayList);
						}
					}
				}
				LandXMLManager landXMLManager = new LandXMLManager(App.PgmSet);
				LandXML landXML = new LandXML(App.PgmSet);
				landXML.CreateApplication(drawArea.NameMng.GetNameString("Company.Name"), drawArea.NameMng.GetNameString("Company.Website"), drawArea.NameMng.GetNameString("Company.Contact"), drawArea.NameMng.GetNameString("Company.Contact.Email"));
				landXML.CreateProject(drawArea.DocMng.FileNameNotNull, "valroNia.Edit.Copy");
				landXML.CreateUnits();
				bool loaded = false;
				int sectionIndex = 0;
				// Vertical gap between stacked sections, scaled like heights. Example: text height
				// 2.5 with scaleV 1000 gives 2.5 × 20 × 1 = 50.
				double sectionGap = textHeight * 20f * (1000.0 / scaleV);
				PointD basePoint = new PointD(0L, 0L);
				uint pointNo = landXML.GetFirstNewPointNumber();
				foreach (ArrayList section in sections)
				{
					double datum = (double)datums[sectionIndex];
					// A datum of 999999 or more marks a section without usable heights; it is
					// skipped, but pointNo still advances.
					if (datum < 999999.0)
					{
						if (sectionIndex == 0)
						{
							// Only the long section's result decides whether anything is pasted.
							// LoadXMLClip returns true, so the paste happens exactly when the long
							// section had a valid datum.
							loaded = LoadXMLClip(drawArea, landXML, section, datum, false, basePoint, pointNo, startChainage, 0.0);
						}
						else
						{
							// Section entry i (i ≥ 1) takes its title chainage from cross-section
							// path i-1.
							double referenceChainage = sectionMng.GetReferenceChainage(sectionIndex - 1);
							// Placed at the left edge of the previous clip, one gap above the
							// highest top point drawn so far.
							basePoint.Copy(lowestEasting, highestNorthing + sectionGap);
							LoadXMLClip(drawArea, landXML, section, datum, true, basePoint, pointNo, offsetLeft * -1.0, referenceChainage);
							// The first and last sorted points of the cross section become a
							// left/right pair for StoreNewPoints.
							if (store && section.Count > 1)
							{
								newPoints.Add(section[0]);
								newPoints.Add(section[section.Count - 1]);
							}
						}
					}
					pointNo = landXML.GetNextNewPointNumber();
					sectionIndex++;
				}
				// Always runs once points were found, saving the horizontal and vertical scales to
				// the job summary.
				StoreJobSummary(drawArea);
				if (store)
				{
					StoreNewPoints(drawArea, newPoints);
				}
				if (loaded)
				{
					// The drawing itself is produced by the posted paste command reading this
					// clipboard content.
					drawArea.ClipMng.CopyData(landXMLManager.SaveLandXMLString(landXML));
					drawArea.PostCommand("Edit.Paste");
				}
			}
			staticTexts.Clear();
			staticTextFormats.Clear();
			staticTexts = null;
			staticTextFormats = null;
			return true;
		}

		/// <summary>
		/// scaleH = 1000 × 1000 / plotTextScale, and scaleV is the same value divided by the
		/// exaggeration. Example: scale 500 and exaggeration 2 give scaleH 2000 and scaleV 1000.
		/// </summary>
		private void SetScaleHandV()
		{
			scaleH = 1000.0;
			scaleV = 1000.0;
			if (!SurveyMaths.isequal(plotTextScale, 1000.0))
			{
				scaleH *= 1000.0 / plotTextScale;
				scaleV *= 1000.0 / plotTextScale;
			}
			if (!SurveyMaths.isequal(verticalExageration, 1.0))
			{
				scaleV /= (float)verticalExageration;
			}
		}

		/// <summary>
		/// Recomputes the scales from the current fields and saves them as text with 3 decimals
		/// inside an undo step. The step is committed even when no job summary was returned.
		/// </summary>
		private void StoreJobSummary(DrawAreaControl drawArea)
		{
			using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Update.JobSummary"))
			{
				CurrentSettingsJob data = null;
				if (drawArea.MCDMng.GetJobSummary(ref data) && null != data)
				{
					SetScaleHandV();
					data.ScaleLongH = App.PgmSet.NumberText(scaleH, 3);
					data.ScaleLongV = App.PgmSet.NumberText(scaleV, 3);
					drawArea.MCDMng.SaveJobSummary(data, false);
				}
				UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
			}
		}

		/// <summary>
		/// points holds alternating left and right cross-section ends. Each point gets codeLeft or
		/// codeRight. After every right point, a line joins the pair once both point numbers are
		/// non-zero.
		/// </summary>
		private void StoreNewPoints(DrawAreaControl drawArea, ArrayList points)
		{
			PointDuplicates pointDuplicates = new PointDuplicates();
			PointEditorTool pointEditorTool = new PointEditorTool(drawArea);
			InstrumentSetup setup = new InstrumentSetup();
			// New points start from the next free point number and go onto the active layer.
			// Duplicates are allowed and codes map to layers.
			pointDuplicates.ConfigureCutPasteXML(drawArea.mcd.GetNextAvailablePointNo(), App.PgmSet.NULLHeightWorld, App.PgmSet.DefaultStringPointCode);
			pointDuplicates.CurrentLayerid = drawArea.ActiveLayerID();
			pointDuplicates.SourceOfData = NewPointDataSource.Copy;
			pointDuplicates.AllowDuplicates = true;
			pointDuplicates.AllowDuplicateLinesByLayer = false;
			pointDuplicates.CodeToLayer = true;
			pointDuplicates.CodeToLineArc = false;
			pointDuplicates.CodePreserveAll = true;
			pointDuplicates.TargetOfData = NewPointDataTarget.NewPoint;
			using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "Terrain.Section"))
			{
				bool isLeft = true;
				bool breakPoint = false;
				int count = 0;
				uint[] pointNumbers = new uint[2];
				PointD leftPoint = new PointD();
				PointD rightPoint = new PointD();
				foreach (TrianglePointHeight point in points)
				{
					if (isLeft)
					{
						leftPoint.Copy(point.x, point.y);
					}
					else
					{
						rightPoint.Copy(point.x, point.y);
					}
					Observation observation = new Observation();
					pointDuplicates.SetObservationPointAttributes(observation, point.x, point.y, isLeft ? codeLeft : codeRight);
					// CreateNewPoint repeats while the duplicate handling asks for another attempt
					// and breakPoint has not been set.
					do
					{
						pointEditorTool.CreateNewPoint(drawArea, setup, observation, pointDuplicates);
					}
					while (pointEditorTool.DuplicatePointProcess(drawArea, setup, observation, pointDuplicates, ref breakPoint) && !breakPoint);
					pointNumbers[isLeft ? 0 : 1] = observation.ptno;
					count++;
					isLeft = !isLeft;
					if (isLeft && pointNumbers[0] != 0 && pointNumbers[1] != 0)
					{
						drawArea.LayerMng.AddObjectToDrawingAndMC(new DrawLine(drawArea, leftPoint, rightPoint, pointNumbers));
					}
				}
				// The undo step is committed only when at least one point was processed, otherwise
				// it is cancelled.
				if (count > 0)
				{
					UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
				}
				else
				{
					UndoRedoManager.CancelAndUnlock(drawArea.DrawingUnLock());
				}
			}
		}

		/// <summary>
		/// Lays out one section from its sorted points. Each point gets a datum point on the base
		/// line at basePoint.X + num/scaleH and a top point raised by (height - datum) ×
		/// 1000/scaleV. Both points are labelled with chainage and height, and base, top and
		/// vertical lines are drawn between neighbouring valid stations. crossOrLong is true for
		/// cross sections, which go to the cross-section layer and get a chainage title.
		/// </summary>
		private bool LoadXMLClip(DrawAreaControl drawArea, LandXML lx, ArrayList sortedItems, double datum, bool crossOrLong, PointD basePoint, uint pointNo, double currentStartChainage, double refChainage)
		{
			string[] textStyleProperties = drawArea.NameMng.GetTextStyleProperties(textStyleName);
			string layerName = drawArea.NameMng.GetNameString("Section.Layer", "LSECT");
			string textPointCode = App.PgmSet.GetGeneralSettings.TextPointCode;
			if (crossOrLong)
			{
				layerName = drawArea.NameMng.GetNameString("XSection.Layer", "XSECT");
			}
			Dictionary<uint, PointD> topPoints = new Dictionary<uint, PointD>();
			Dictionary<uint, PointD> basePoints = new Dictionary<uint, PointD>();
			CgPoints cgPoints = lx.CreateCgPoints("", "", "", isTerrainModel: true);
			int pointCount = 0;
			int lineNo = 1;
			double offsetX = 0.0;
			double highestEasting = 0.0;
			double baseY = 0.0;
			PlanFeatures planFeatures = lx.CreatePlanFeatures(layerName, isTerrainModel: true);
			planFeatures.Feature = FeatureManager.CreateSingleFeature(FeatureManager.FeatureType.XMLFormat, layerName, new string[2]
			{
				"name",
				layerName
			});
			PlanFeature planFeature = lx.CreatePlanFeature("", planFeatures);
			CoordGeom coordGeom = lx.CreateCoordGeom("", "", planFeature);
			int itemIndex = 0;
			// The scaleH factors cancel, so the offset is text height × datum spacing, divided by
			// the exaggeration. Example: height 2.5, spacing 12 and exaggeration 2 give 15, so a
			// datum of 102.4 becomes 87.4 and then rounds to 87.
			double datumOffset = (double)GetHeight(textStyleProperties) * sectionDatumSpacing * (scaleH / 1000.0) * (1000.0 / scaleH);
			datumOffset *= 1.0 / verticalExageration;
			datum -= datumOffset;
			datum = Math.Round(datum, 0);
			foreach (TrianglePointHeight sortedItem in sortedItems)
			{
				// num is the station's distance along the path. Its chainage label is num/1000
				// plus the start chainage, while its drawn X is num/scaleH, so with scaleH 1000
				// the two advance equally.
				offsetX = (double)sortedItem.num / scaleH;
				PointD datumPoint = new PointD(basePoint.X + offsetX, basePoint.Y);
				lx.CreateCgPoint(pointNo, datumPoint, textPointCode, cgPoints);
				basePoints.Add(pointNo, datumPoint);
				pointCount++;
				// The first station fixes lowestEasting and the baseline Y, which later position
				// the long-section title and the next cross section.
				if (pointCount == 1)
				{
					lowestEasting = datumPoint.X;
					baseY = datumPoint.Y;
				}
				PointD heightPoint = new PointD(datumPoint);
				pointNo = lx.GetNextNewPointNumber();
				// A station without a valid height keeps its top point on the base line, and the
				// line loop below then skips it.
				if (App.PgmSet.IsValidHeight(sortedItem.heightNs))
				{
					heightPoint.Y += ((double)(sortedItem.heightNs - datum) * (1000.0 / scaleV));
				}
				lx.CreateCgPoint(pointNo, heightPoint, textPointCode, cgPoints);
				topPoints.Add(pointNo, heightPoint);
				pointCount++;
				if (heightPoint.Y > highestNorthing)
				{
					highestNorthing = heightPoint.Y;
				}
				if (heightPoint.X > highestEasting)
				{
					highestEasting = heightPoint.X;
				}
				// pointCount reaches 2 after the first station, so the datum label is drawn only
				// once, at the first base point.
				if (pointCount < 3)
				{
					string datumText = GetStaticText("Datum.Text", App.PgmSet.HeightRLText(datum));
					AddText(datumText, datumPoint, "90", tl, textStyleProperties, lx, planFeatures, 0.75);
				}
				double chainage = (double)sortedItem.num / 1000.0;
				chainage += currentStartChainage;
				// Chainage zero is where the cross section meets the long section. The title with
				// that crossing chainage is placed one scaled unit below the base line at three
				// times text height.
				if (crossOrLong && SurveyMaths.iszero(chainage))
				{
					PointD location = new PointD(datumPoint.X, datumPoint.Y - 1.0 * (1000.0 / scaleH));
					string titleText = GetStaticText("XSection.Title.Prefix", App.PgmSet.DistanceChainageText(refChainage));
					AddText(titleText, location, "90", tc, textStyleProperties, lx, planFeatures, 3.0);
				}
				string chainageText = App.PgmSet.DistanceChainageText(chainage);
				string heightText = App.PgmSet.HeightRLText(sortedItem.heightNs);
				string justify;
				// The first label is justified top-left and every later label bottom-left.
				if (itemIndex == 0)
				{
					justify = tl;
				}
				else
				{
					justify = bl;
				}
				if (App.PgmSet.IsValidHeight(sortedItem.heightNs))
				{
					AddText(chainageText + " " + heightText, datumPoint, "0", justify, textStyleProperties, lx, planFeatures);
				}
				else
				{
					AddText(chainageText, datumPoint, "0", justify, textStyleProperties, lx, planFeatures);
				}
				pointNo = lx.GetNextNewPointNumber();
				itemIndex++;
			}
			if (!crossOrLong)
			{
				// Centred under the long section's horizontal extent, at three times text height.
				PointD location2 = new PointD((lowestEasting + highestEasting) / 2.0, baseY - 1.0 * (1000.0 / scaleH));
				string sectionText = GetStaticText("Section.Title.Prefix", sectionTitle);
				AddText(sectionText, location2, "90", tc, textStyleProperties, lx, planFeatures, 3.0);
			}
			int topIndex = 0;
			uint[] topKeys = new uint[topPoints.Keys.Count];
			topPoints.Keys.CopyTo(topKeys, 0);
			PointD previousBase = null;
			PointD previousTop = null;
			uint previousBaseKey = 0u;
			uint previousTopKey = 0u;
			// Pairs the i-th base key with the i-th top key, following the order in which both
			// were added above. Stations whose top point equals their base point are skipped
			// without updating the previous points, so the base and top lines join the
			// neighbouring valid stations.
			foreach (uint key in basePoints.Keys)
			{
				uint topKey = topKeys[topIndex++];
				lx.CreateLocation(key, planFeature);
				lx.CreateLocation(topKey, planFeature);
				PointD currentBase = basePoints[key];
				PointD currentTop = topPoints[topKey];
				if (!currentBase.IsEqual(currentTop))
				{
					lx.CreateLine(ref lineNo, key, topKey, currentBase, currentTop, coordGeom);
					if (previousBase != null)
					{
						lx.CreateLine(ref lineNo, previousBaseKey, key, previousBase, currentBase, coordGeom);
					}
					if (previousTop != null)
					{
						lx.CreateLine(ref lineNo, previousTopKey, topKey, previousTop, currentTop, coordGeom);
					}
					previousBase = new PointD(currentBase);
					previousBaseKey = key;
					previousTop = new PointD(currentTop);
					previousTopKey = topKey;
				}
				// Keeps highestNorthing at least as high as the last top point joined, for
				// stacking the next cross section.
				if (previousTop != null && previousTop.Y > highestNorthing)
				{
					highestNorthing = previousTop.Y;
				}
			}
			return true;
		}

		private void AddText(string text, PointD location, string rotation, string justify, string[] textStyleProperties, LandXML lx, PlanFeatures planFeatures)
		{
			AddText(text, location, rotation, justify, textStyleProperties, lx, planFeatures, 1.0);
		}

		/// <summary>
		/// textStyleProperties is a flat name/value array shared by every label in a clip and
		/// changed in place. Rotation and justify are overwritten on each call, while a scaled
		/// height is restored afterwards so later labels keep the style height. Example: fact 3
		/// turns height "2.5" into "7.5" and then back to "2.5".
		/// </summary>
		private void AddText(string text, PointD location, string rotation, string justify, string[] textStyleProperties, LandXML lx, PlanFeatures planFeatures, double fact)
		{
			PlanFeature o = lx.CreatePlanFeature("mcText", planFeatures);
			lx.CreateTextLocation(location.X, location.Y, o);
			lx.CreateFieldNote(text, o);
			string value = "";
			bool scaled = false;
			if (!SurveyMaths.isequal(fact, 1.0))
			{
				scaled = true;
			}
			// The loop stops one short of the end so that i+1 is always a valid value index.
			for (int i = 0; i < textStyleProperties.Length - 1; i++)
			{
				if (textStyleProperties[i] == "rotation")
				{
					textStyleProperties[i + 1] = rotation;
				}
				if (textStyleProperties[i] == "justify")
				{
					textStyleProperties[i + 1] = justify;
				}
				if (scaled && textStyleProperties[i] == "height")
				{
					value = textStyleProperties[i + 1];
					if (double.TryParse(value, out var result))
					{
						result *= fact;
						textStyleProperties[i + 1] = result.ToString();
					}
				}
			}
			lx.CreatePlanFeatureFeature(textStyleProperties, o);
			if (scaled)
			{
				for (int j = 0; j < textStyleProperties.Length - 1; j++)
				{
					if (textStyleProperties[j] == "height")
					{
						textStyleProperties[j + 1] = value;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns the last "height" value in the name/value array, or 0 when it is absent or
		/// cannot be parsed.
		/// </summary>
		private float GetHeight(string[] textStyleProperties)
		{
			double result = 0.0;
			for (int i = 0; i < textStyleProperties.Length - 1; i++)
			{
				if (textStyleProperties[i] == "height")
				{
					double.TryParse(textStyleProperties[i + 1], out result);
				}
			}
			return (float)result;
		}

		/// <summary>
		/// A template holding {0} is filled with data; any other template is prefixed to data with
		/// a space. An unknown key returns data unchanged.
		/// </summary>
		private string GetStaticText(string textKey, string data)
		{
			string text = data;
			if (staticTexts.ContainsKey(textKey))
			{
				string format = staticTexts[textKey];
				text = ((!staticTextFormats[textKey]) ? (format + " " + data) : string.Format(format, data));
			}
			return text;
		}

		/// <summary>
		/// A name that is empty or equals its own key counts as unset and takes the default. The
		/// {0} check decides how GetStaticText will apply the text.
		/// </summary>
		private void AddStaticText(SpecialNameManager names, string textKey, string defaultText)
		{
			if (staticTexts == null)
			{
				staticTexts = new Dictionary<string, string>();
				staticTextFormats = new Dictionary<string, bool>();
			}
			string text = names.GetNameString(textKey);
			if (string.IsNullOrEmpty(text) || text == textKey)
			{
				text = defaultText;
			}
			bool isFormat = false;
			if (text.Contains("{0}"))
			{
				isFormat = true;
			}
			if (staticTexts.ContainsKey(textKey))
			{
				staticTexts[textKey] = text;
			}
			else
			{
				staticTexts.Add(textKey, text);
			}
			if (staticTextFormats.ContainsKey(textKey))
			{
				staticTextFormats[textKey] = isFormat;
			}
			else
			{
				staticTextFormats.Add(textKey, isFormat);
			}
		}

		/// <summary>
		/// Falls back to parsing the default when the configured value is not a number; the
		/// defaults passed in are numeric.
		/// </summary>
		private double GetStaticTextSpacing(SpecialNameManager names, string textKey, string defaultText)
		{
			double result = 0.0;
			string nameString = names.GetNameString(textKey);
			if (string.IsNullOrEmpty(nameString) || nameString == textKey)
			{
				nameString = defaultText;
			}
			if (!double.TryParse(nameString, out result))
			{
				result = double.Parse(defaultText);
			}
			return result;
		}

		/// <summary>
		/// Picks a line under the cursor, or failing that a two-point arc, as CurrentEntity. The
		/// selection is then cleared, and OnMouseMove reselects that entity while the current
		/// selection is active.
		/// </summary>
		public override void OnMouseUp(DrawAreaControl drawArea, MouseEventArgs e)
		{
			drawArea.BackTrackMouseD(e.Location);
			new PointI(e.Location);
			SetCurrentEditControl();
			if (!BreakCurrentAction)
			{
				if (ValidInputForm())
				{
					Entity entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(DrawLine));
					if (entity == null)
					{
						entity = drawArea.LayerMng.SnapToAndSelectEntity(typeof(Draw2PointArc));
					}
					drawArea.LayerMng.UnSelectAll(true);
					if (entity != null)
					{
						CurrentEntity = entity;
					}
				}
				if (RefreshInputForm)
				{
					ToolReDraw(drawArea);
					if (ValidInputForm())
					{
						InputSetFocusToControl(InputDataKey);
					}
				}
				ToolReDraw(drawArea);
			}
			BreakCurrentAction = false;
		}

		public override void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
		{
			SetCursor(drawArea);
			PointD pointD = drawArea.BackTrackMouseD(e.Location);
			PointI p = new PointI(e.Location);
			if (currentSelectionActive)
			{
				if (CurrentEntity != null && !CurrentEntity.Selected)
				{
					// An entity on a valid internal layer selects that whole layer, which
					// NewEntity then reads as the path.
					Layer layerByID = drawArea.LayerMng.GetLayerByID(CurrentEntity.LayerID);
					if (layerByID != null && layerByID.IsValidInternalLayer())
					{
						drawArea.LayerMng.SelectInternalLayer(CurrentEntity.LayerID, true);
					}
					else
					{
						drawArea.LayerMng.SelectObject(CurrentEntity);
					}
				}
				SnapGuidePoint(drawArea, p, ref pointD);
			}
			drawArea.ViewRefresh();
		}

		/// <summary>
		/// Left empty so that later tracker resets keep the tool's state; ToolStart calls the base
		/// reset itself.
		/// </summary>
		public override void TrackerReset(DrawAreaControl drawArea)
		{
		}
	}
}
